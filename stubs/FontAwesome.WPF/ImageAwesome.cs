// Stand-in for FontAwesome.WPF's ImageAwesome (xmlns http://schemas.fontawesome.io/icons/) and FontAwesomeIcon:
// the icons 003's message box uses, drawn as a plain Unicode symbol in the Foreground brush, scaled to the control.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None,
        CircleThin,
        QuestionCircle,
        Warning,
        ArrowDown,
        TimesCircle,
        InfoCircle
    }

    public class ImageAwesome : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(FontAwesomeIcon),
            typeof(ImageAwesome), new FrameworkPropertyMetadata(FontAwesomeIcon.None, FrameworkPropertyMetadataOptions.AffectsRender));

        static ImageAwesome()
        {
            ForegroundProperty.OverrideMetadata(typeof(ImageAwesome), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public FontAwesomeIcon Icon
        {
            get => (FontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        private static string Glyph(FontAwesomeIcon icon) => icon switch
        {
            FontAwesomeIcon.CircleThin => "\u25CB",
            FontAwesomeIcon.QuestionCircle => "?",
            FontAwesomeIcon.Warning => "\u26A0",
            FontAwesomeIcon.ArrowDown => "\u2193",
            FontAwesomeIcon.TimesCircle => "\u2716",
            FontAwesomeIcon.InfoCircle => "i",
            _ => string.Empty
        };

        protected override void OnRender(DrawingContext dc)
        {
            double size = System.Math.Min(ActualWidth, ActualHeight);
            if (size <= 0 || Icon == FontAwesomeIcon.None)
                return;
            // The library's ImageAwesome is an Image that takes its glyph from the Font Awesome
            // font it embeds; this stub is a plain Control that draws a Segoe UI Symbol character,
            // centred, at 80% of the control's smaller side.
            var text = new FormattedText(Glyph(Icon), CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI Symbol"), size * 0.8, Foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(text, new Point((ActualWidth - text.Width) / 2, (ActualHeight - text.Height) / 2));
        }
    }
}
