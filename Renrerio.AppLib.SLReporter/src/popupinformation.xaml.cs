/*
 * Shows a modal message box built from XAML controls. The constructor fills in the title and text,
 * SetButtons relabels and wires up to three buttons for the chosen MessageBoxButton, and SetIcon
 * stacks FontAwesome glyphs for the chosen MessageBoxImage. Each click handler records both
 * DialogResult and the integer ClickButton, then closes the window. Callers read ClickButton after
 * the dialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PopupInformation.xaml
    /// </summary>
    public partial class PopupInformation : Window
    {

        /// <summary>
        /// Codes stored in ClickButton: OK/Yes is 1, No is 0 and Cancel is -1, matching the
        /// true/false/null DialogResult that each handler sets.
        /// </summary>
        private const int CLICK_BUTTON_YES = 1;
        private const int CLICK_BUTTON_NO = 0;
        private const int CLICK_BUTTON_CANCEL = -1;

        /// <summary>
        /// Starts at the No code, so closing the window without pressing any button reports 0, the
        /// same as pressing No.
        /// </summary>
        public int ClickButton { get; private set; } = CLICK_BUTTON_NO;

        /// <summary>
        /// Write-only; setting it after construction replaces the label SetButtons assigned, such
        /// as the Yes text in YesNo mode.
        /// </summary>
        public string BtnOkContent { set => btnOk.Content = value; }

        public string BtnCancelContent { set => btnCancel.Content = value; }
        

        public PopupInformation(string messageBoxText, string title,
            MessageBoxButton button = MessageBoxButton.OKCancel, MessageBoxImage icon = MessageBoxImage.None)
        {
            InitializeComponent();
            Title = title;
            message.Text = messageBoxText;
            SetButtons(button);
            SetIcon(icon);
        }

        // ======================================================================
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult requires the window to have been opened with ShowDialog; WPF
            // throws otherwise.
            DialogResult = true;
            ClickButton = CLICK_BUTTON_YES;
            Close();
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            ClickButton = CLICK_BUTTON_NO;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A null DialogResult lets the caller tell Cancel apart from No, which sets false.
            DialogResult = null;
            ClickButton = CLICK_BUTTON_CANCEL;
            Close();
        }

        // ==================================================================
        private void SetButtons(MessageBoxButton button)
        {
            //SET DEFAULT BUTTON
            btnOk.Click += BtnOk_Click;
            // For YesNo the Ok and Cancel controls are reused as Yes and No, with labels looked up
            // as resources; FindResource throws if a key is absent.
            if (button == MessageBoxButton.YesNo)
            {
                btnOk.Content = this.FindResource("m_YesButtonName");
                btnCancel.Content = this.FindResource("m_NoButtonName");
            }

            // Both two-button modes route the second button to BtnNo_Click, so in YesNo the Cancel
            // control reports No (0), not Cancel (-1).
            if (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNo)
            {
                //SHOW SECOND BUTTON (marked as last)
                btnCancel.Click += BtnNo_Click;
                btnCancel.Visibility = Visibility.Visible;

            }

            // Only YesNoCancel uses all three buttons: btnNo reports 0 and btnCancel reports -1
            // while keeping its existing label. OK mode wires only btnOk.
            if (button == MessageBoxButton.YesNoCancel)
            {
                btnOk.Content = this.FindResource("m_YesButtonName");
                btnNo.Content = this.FindResource("m_NoButtonName");

                btnNo.Click += BtnNo_Click;
                btnNo.Visibility = Visibility.Visible;

                btnCancel.Click += BtnCancel_Click;
                btnCancel.Visibility = Visibility.Visible;
            }

         
        }


        // ==================================================================
        private void SetIcon(MessageBoxImage icon)
        {
            // MessageBoxImage.Error and Stop share Hand's value, Warning shares Exclamation's, and
            // Information shares Asterisk's, so those names land in the same cases.
            switch (icon)
            {
                // Question overlays three glyphs: two thin circles, the second sized 38, behind a
                // blue question circle of size 36.
                case MessageBoxImage.Question:
                    awesomeFirst.Icon = FontAwesome.WPF.FontAwesomeIcon.CircleThin;
                    awesomeFirst.Foreground = new SolidColorBrush(Colors.Black);
                    awesomeFirst.Visibility = Visibility.Visible;


                    awesomeSecond.Icon = FontAwesome.WPF.FontAwesomeIcon.CircleThin;
                    
                    awesomeSecond.Width = awesomeSecond.Height = 38;

                    awesomeFirst.Foreground = new SolidColorBrush(Colors.White);
                    awesomeSecond.Visibility = Visibility.Visible;

                    awesomeThird.Icon = FontAwesome.WPF.FontAwesomeIcon.QuestionCircle;
                    awesomeThird.Width = awesomeThird.Height = 36;
                    awesomeThird.Foreground = new SolidColorBrush(Color.FromRgb(60, 130, 252));
                    awesomeThird.Visibility = Visibility.Visible;
                    break;
                // Exclamation layers a black warning, a small down arrow offset by a 20,8 margin,
                // and an amber warning of size 36 offset by 20,2.
                case MessageBoxImage.Exclamation:
                    awesomeFirst.Icon = FontAwesome.WPF.FontAwesomeIcon.Warning;
                    awesomeFirst.Foreground =new SolidColorBrush(Colors.Black) ;
                    awesomeFirst.Visibility = Visibility.Visible;


                    awesomeSecond.Icon = FontAwesome.WPF.FontAwesomeIcon.ArrowDown;
                    awesomeSecond.Width = awesomeSecond.Height = 24;
                    awesomeSecond.Margin = new Thickness(20, 8, 0, 0);
                    awesomeSecond.Foreground = new SolidColorBrush(Colors.Black);
                    awesomeSecond.Visibility = Visibility.Visible;

                    awesomeThird.Icon = FontAwesome.WPF.FontAwesomeIcon.Warning;
                    awesomeThird.Width = awesomeThird.Height = 36;
                    awesomeThird.Margin = new Thickness(20, 2, 0, 0);
                    awesomeThird.Foreground = new SolidColorBrush(Color.FromRgb(255, 193, 7));
                    awesomeThird.Visibility = Visibility.Visible;
                    break;
                // Hand and Asterisk each show a single glyph and leave the second and third
                // untouched.
                case MessageBoxImage.Hand:
                    awesomeFirst.Icon = FontAwesome.WPF.FontAwesomeIcon.TimesCircle;
                    awesomeFirst.Foreground = new SolidColorBrush(Colors.Red);
                    awesomeFirst.Visibility = Visibility.Visible;
                    break;
                case MessageBoxImage.Asterisk:
                    awesomeFirst.Icon = FontAwesome.WPF.FontAwesomeIcon.InfoCircle;
                    awesomeFirst.Foreground = new SolidColorBrush(Color.FromRgb(60, 130, 252));
                    awesomeFirst.Visibility = Visibility.Visible;
                    break;
                // None or any other value shows no glyph and instead pads the message by 40 on
                // every side.
                default:
                    message.Margin = new Thickness(40, 40, 40, 40);
                    break;
            }
        }
    }
}
