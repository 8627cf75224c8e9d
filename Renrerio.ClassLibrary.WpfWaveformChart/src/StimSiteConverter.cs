using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using Renrerio.DataContracts;

namespace Renrerio.ClassLibrary.WpfWaveformChart
{
    public class StimSiteConverter : IValueConverter
    {
        /// <summary>
        /// Shown in place of None. The two leading spaces are part of the displayed text.
        /// </summary>
        private const string CNO_VALID_VALUE = "  --";
        private const char CUNDERLINE = '_';
        private const char CSPACE = ' ';
        public Object Convert(Object value,
                              Type targetType,
                              Object parameter,
                              CultureInfo culture)
        {
            string strValue;
            
            // This is an unboxing cast, so a null or non-StimLocale value throws here instead of
            // reaching either branch.
            if ((StimLocale)value == StimLocale.None)
            {
                strValue = CNO_VALID_VALUE;
            }
            else
            {
                // Underscores in the enum name display as spaces, so a name like A_B shows as "A
                // B".
                strValue = ((StimLocale)value).ToString().Replace(CUNDERLINE, CSPACE);
            }

            return strValue;
        }

        public Object ConvertBack(Object value,
                                  Type targetType,
                                  Object parameter,
                                  CultureInfo culture)
        {
            // This reverses the display form by trimming padding and turning spaces back into
            // underscores before the lookup.
            string enumValue = value.ToString().Trim().Replace(CSPACE, CUNDERLINE);
            StimLocale stimLocale; 
            // Text that matches no defined name becomes None instead of raising an error.
            if (Enum.IsDefined(typeof(StimLocale), enumValue))
            {
                //success the convert the string
                stimLocale = (StimLocale)Enum.Parse(typeof(StimLocale), enumValue, true);
            }
            else
            {
                //invalid converstion default to None
                stimLocale = StimLocale.None;
            }

            return stimLocale;
        }
    }
}
