/*
 * Fills an about window with the product name, version and company from assembly attributes, and
 * with localized text from application resources. The constructor runs SetBasicData first and then
 * sets the title. The OK button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PopupAboutBox.xaml
    /// </summary>
    public partial class PopupAboutBox : Window
    {
        private void SetBasicData()
        {
            // Must run before the labels are set, because it creates the named label fields.
            InitializeComponent();
            var app = Application.Current;
            this.labelProductName.Content = AssemblyAttributes.AssemblyProduct;
            // Puts the localized version word, a space, then the assembly version.
            this.labelVersion.Content = string.Format("{0} {1}",
                app.FindResource("m_Version"),
                AssemblyAttributes.AssemblyVersion);
            this.labelCopyright.Content = app.FindResource("m_Copyright").ToString();
            this.labelCompanyName.Content = AssemblyAttributes.AssemblyCompany;
        }

        public PopupAboutBox()
        {
            this.SetBasicData();
            var app = Application.Current;
            // FindResource throws if a key is missing, so all three resource keys must exist.
            this.Title = $"{app.FindResource("m_AboutCaption")} {AssemblyAttributes.AssemblyProduct} {app.FindResource("m_application")}";
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
