/*
 * Builds the security settings page and binds it to a SecuritySettingsModel over the parent
 * popup's Settings.
 */
using System.Windows;
using System.Windows.Controls;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Pages
{
  public partial class PageSettingsSecurity
  {
    public PageSettingsSecurity(PopupSettings parent)
    {
      InitializeComponent();

      DataContext = new SecuritySettingsModel(parent.Settings);
    }
  }
}
