/*
 * Orders strings by trying a numeric comparison, then a date comparison, then case-insensitive
 * text, so "9" sorts before "10" rather than after it.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Comparators;

using System.Collections.Generic;

    using System;

    // string comparator which includes numbers: https://stackoverflow.com/a/33860891
    public class AlphanumericComparator: IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            // When both sides parse as doubles, their values are compared, so "10" against "9"
            // gives a positive result.
            if (IsNumeric(s1) && IsNumeric(s2))
            {
                double nbr1 = double.Parse(s1);
                double nbr2 = double.Parse(s2);
                return nbr1.CompareTo(nbr2);
            }

            // This runs only when at least one side is not numeric, and both sides must parse as
            // dates for a chronological result.
            if (IsDate(s1) && IsDate(s2))
            {
                DateTime date1 = DateTime.Parse(s1);
                DateTime date2 = DateTime.Parse(s2);
                return date1.CompareTo(date2);
            }

            // for string data
            if (IsNumeric(s1) && !IsNumeric(s2))
            {
                // A number against text returns 1, so numbers sort after text; for example, "5"
                // sorts after "abc".
                return 1;
            }
            else if (!IsNumeric(s1) && IsNumeric(s2))
            {
                return -1;
            }
            else
                return string.Compare(s1, s2, true);
        }

        /// <summary>
        /// Parsing uses the current culture, and any exception, including one from null input,
        /// means the value is not numeric.
        /// </summary>
        private static bool IsNumeric(String value)
        {
            try
            {
                double.Parse(value); return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same parse-and-catch pattern as IsNumeric, applied to dates.
        /// </summary>
        private static bool IsDate(String value)
        {
            try
            {
                DateTime.Parse(value); return true;
            }
            catch
            {
                return false;
            }
        }
    }
