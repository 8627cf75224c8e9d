using System;


namespace Renrerio.ClassLibrary.SLReportLib
{
    /// <summary>
    /// Smart tags available to users to customize the look of graphics
    /// </summary>
    class DpnCheckSmartTags
    {
        /// <summary>
        /// Get a date time value for display on report or time table, if no date format
        /// is given the default format is used
        /// </summary>
        /// <param name="dtValue">Date and Time Value to be displayed locally</param>
        /// <param name="dtFormat">Format required by user</param>
        /// <param name="tFormat">Time form required by user</param>
        /// <returns></returns>
        public static string GetFormattedDateTimeValue(DateTime dtValue, string dtFormat, string tFormat)
        {
            // With no date format the value uses the default culture format; a time format is used
            // only when there is also a date format.
            if (dtFormat.Length == 0)
            {
                return dtValue.ToString();
            }
            else if (tFormat.Length == 0)
            {
                return dtValue.ToString(dtFormat);
            }

            // The date and time formats are joined by one space into a single custom format
            // string.
            return dtValue.ToString(dtFormat + " " + tFormat);
        }

        /// <summary>
        /// Get formatted date value, if nothing is specified generic Short Date String from Microsoft 
        /// will be used instead
        /// </summary>
        /// <param name="dtValue">Date to be displayed locally</param>
        /// <param name="dtFormat">Format fo Smart Tags</param>
        /// <returns></returns>
        public static string GetFormattedDateValue(DateTime dtValue, string dtFormat)
        {
            // With no format the culture's short date pattern is used.
            if(dtFormat.Length == 0)
            {
                return dtValue.ToShortDateString();
            }

            return dtValue.ToString(dtFormat);
        }
    }
}
