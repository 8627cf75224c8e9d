using System.Windows;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Advanced folder settings: temperature compensation. The caller copies the value back on OK.
    /// </summary>
    public partial class DialogAdvancedSettings : Window
    {
        public DialogAdvancedSettings(Settings settings)
        {
            InitializeComponent();
            chkTemperatureCompensation.IsChecked = settings.IsTemperatureCompensationEnabled;
        }

        public bool IsTemperatureCompensationEnabled => chkTemperatureCompensation.IsChecked == true;

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
