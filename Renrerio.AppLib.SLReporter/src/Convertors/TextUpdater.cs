/*
 * Shortens text so its first line fits a given width when drawn in a control's font, measuring it
 * with WPF FormattedText.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using FormattedText = System.Windows.Media.FormattedText;

namespace Renrerio.AppLib.SLReporter.Convertors
{
    static class TextUpdater
    {
        public static string FitText(Control control, string text, double maxLineWidth, bool addPoints, double usedWidthPercent = 0.9)
        {
            // Leading blanks are removed first, so the first line found below holds visible text.
            text = ValidateText(text);
            var index = text.IndexOf("\n");
            if (index > 0)
                text = text.Substring(0, index - 1);
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch), control.FontSize,
                    Brushes.Black, new NumberSubstitution(), 1);
            maxLineWidth = maxLineWidth * usedWidthPercent;
            if (formatted.Width > maxLineWidth)
            {
                // The cut is proportional to the overshoot: with maxLineWidth 200 scaled to 180, a
                // 50-character text measuring 300 keeps 50 × 180/300 = 30 characters before any
                // dots are added.
                text = text.Substring(0, (int)(text.Length * (maxLineWidth / formatted.Width)));
                if (addPoints == true)
                    text += "...";
            }
            return text;
        }

        private static string ValidateText(string text)
        {
            // Null or whitespace-only input becomes an empty string.
            if (string.IsNullOrWhiteSpace(text))
            {
                text = string.Empty;
            }
            else
            {
                // Leading spaces, carriage returns, line feeds and tabs are skipped.
                var toleratedText = " \r\n\t";
                var index = 0;
                while (index < text.Length && toleratedText.Contains(text[index]))
                {
                    index++;
                }
                if (index < text.Length)
                {
                    text = text.Substring(index);
                }
            }
            return text;
        }
    }
}
