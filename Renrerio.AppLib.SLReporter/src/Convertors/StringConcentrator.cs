/*
 * Converts between a collection of strings and one multi-line string for WPF bindings, one item
 * per line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Renrerio.AppLib.SLReporter.Convertors
{
    public class StringConcentrator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<string> collection))
            {
                // Any other value type leaves the binding target unchanged.
                return Binding.DoNothing;
            }

            return string.Join(Environment.NewLine, collection);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string text))
            {
                return Binding.DoNothing;
            }

            // Empty lines are dropped, so blank items do not survive a round trip.
            return text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
