using System;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Interaction logic for NormalLimitsControl.xaml
    /// </summary>
    public partial class NormalLimitsControl : UserControl
    {
        #region Constructors
        public NormalLimitsControl()
        {
            InitializeComponent();
            // Clears the event so no handler is attached until a parent subscribes.
            ContinueButtonClicked = null;
            btnContinue.Click += BtnContinue_Click;
        }
        #endregion
        #region Events
        public virtual event EventHandler<EventArgs> ContinueButtonClicked;
        #endregion
        #region Property Declarations

        /// <summary>
        /// This property gets and sets the Normal LImits Control screens 
        /// radiobutton selections between MonographAgeHt, TabTable, Custom
        /// and None
        /// </summary>
        public NormalLimitsOption NormalLimitsOptionSelected
        {
            get
            {
                // IsChecked.Value throws if a button is in the indeterminate null state. The
                // buttons are checked in screen order, and with none checked the result is Null.
                if (rbAgeAndHt.IsChecked.Value)
                    return NormalLimitsOption.UseMonographs;
                if (rbAgeOnly.IsChecked.Value)
                    return NormalLimitsOption.UseMonographsAgeOnly;
                if (rbRefGuide.IsChecked.Value)
                    return NormalLimitsOption.UseStandardized;
                if (rbCustom.IsChecked.Value)
                    return NormalLimitsOption.UseCustom;
                if (rbNone.IsChecked.Value)
                    return NormalLimitsOption.UseNone;
                else
                    return NormalLimitsOption.Null;
            }
            set
            {
                // Null unchecks every button. An unlisted enum value leaves the current selection
                // as it is.
                switch (value)
                {
                    case NormalLimitsOption.UseMonographs:
                        rbAgeAndHt.IsChecked = true;
                        break;
                    case NormalLimitsOption.UseMonographsAgeOnly:
                        rbAgeOnly.IsChecked = true;
                        break;
                    case NormalLimitsOption.UseStandardized:
                        rbRefGuide.IsChecked = true;
                        break;
                    case NormalLimitsOption.UseCustom:
                        rbCustom.IsChecked = true;
                        break;
                    case NormalLimitsOption.UseNone:
                        rbNone.IsChecked = true;
                        break;
                    case NormalLimitsOption.Null:
                        rbAgeAndHt.IsChecked = rbAgeOnly.IsChecked = rbRefGuide.IsChecked = rbCustom.IsChecked = rbNone.IsChecked = false;
                        break;
                }
            }
        }
        /// <summary>
        /// This property enables user selection of the lower limits using this form.
        /// </summary>
        public bool IsSelectionEnabled
        {
            set
            {
                // This only enables or disables the choices. The Continue button stays enabled
                // either way.
                rbAgeAndHt.IsEnabled = rbAgeOnly.IsEnabled = rbRefGuide.IsEnabled = rbCustom.IsEnabled = rbNone.IsEnabled = value;
            }
        }

        #endregion
        #region Events
        /// <summary>
        /// This event handler handles the Continue button control on this form. 
        /// It raises the parent EventHandler for the Continue button, so that the
        /// parent control can detect that the button has been selected.
        /// </summary>
        /// <param name="sender">Event sender, an object, not used in it's current form.</param>
        /// <param name="e">Event EventArgs, not used in it's current form.</param>
        private void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click does nothing. The event is raised with empty EventArgs
            // and this control as the sender.
            if (ContinueButtonClicked != null)
            {
                var args = new EventArgs();
                ContinueButtonClicked(this, args);
            }
        }
        #endregion
    }
}
