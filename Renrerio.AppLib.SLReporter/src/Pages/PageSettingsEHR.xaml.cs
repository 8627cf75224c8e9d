/*
 * Code-behind for the EHR settings page. It binds to an EHRSettingsModel over the parent's
 * Settings and keeps the IP address and port bindings so the export buttons can switch validation
 * on or off. It also drives the auto-export radio buttons straight into Settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Renrerio.AppLib.SLReporter.Models;
using Renrerio.AppLib.SLReporter.Validator;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Pages
{
  public partial class PageSettingsEHR
  {
    private BindingExpression ipAddressBindingExpr;
    private BindingExpression portNumberBindingExpr;
    private Binding ipAddressBinding;
    private Binding portNumberBinding;
    /// <summary>
    /// Kept so the radio buttons and the EHR export handler can write to the shared Settings.
    /// </summary>
    private Settings settings;

    public PageSettingsEHR(PopupSettings parent)
    {
      if (parent == null)
        throw new ArgumentNullException();

      InitializeComponent();

      settings = parent.Settings;

      DataContext = new EHRSettingsModel(settings);

      ipAddressBindingExpr = txtIpAddress.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
      ipAddressBinding = ipAddressBindingExpr.ParentBinding;

      portNumberBindingExpr = txtPortNumber.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
      portNumberBinding = portNumberBindingExpr.ParentBinding;

      // Both radio buttons are disabled only when IsLockLocalUser and IsSecureRemoteInstall are
      // both true; if either is false, they stay enabled.
      rbAutoExportYes.IsEnabled = rbAutoExportNo.IsEnabled = !settings.IsLockLocalUser || !settings.IsSecureRemoteInstall;
      // Both states come from one flag, so exactly one button starts checked.
      rbAutoExportYes.IsChecked = settings.IsAutoExportEnabled;
      rbAutoExportNo.IsChecked = !settings.IsAutoExportEnabled;

      // Both buttons share one handler, since it reads only the Yes button's state.
      rbAutoExportYes.Click += new RoutedEventHandler(RbAutoExport_Click);
      rbAutoExportNo.Click += new RoutedEventHandler(RbAutoExport_Click);
    }

    /// <summary>
    /// Exporting to a file needs no network target, so the IP and port rules and any shown errors
    /// are removed, and the values are pushed unchecked.
    /// </summary>
    private void Btn_ExportToFile(object sender, RoutedEventArgs eventArgs)
    {
      ipAddressBinding.ValidationRules.Clear();
      Validation.ClearInvalid(ipAddressBindingExpr);
      ipAddressBindingExpr.UpdateSource();

      portNumberBinding.ValidationRules.Clear();
      Validation.ClearInvalid(portNumberBindingExpr);
      portNumberBindingExpr.UpdateSource();
    }

    /// <summary>
    /// Exporting to an EHR re-attaches the IP and port validators and revalidates both values now.
    /// </summary>
    private void Btn_ExportToEHR(object sender, RoutedEventArgs eventArgs)
    {
      ipAddressBinding.ValidationRules.Clear();
      ipAddressBinding.ValidationRules.Add(new IpAddressValidator());
      ipAddressBindingExpr.UpdateSource();

      portNumberBinding.ValidationRules.Clear();
      portNumberBinding.ValidationRules.Add(new PortNumberValidator());
      portNumberBindingExpr.UpdateSource();

      // Choosing EHR export also turns off shared exports and shared reports in the settings.
      settings.IsExportsShared = settings.IsReportsShared = false;
    }

    private void RbAutoExport_Click(object sender, RoutedEventArgs e)
    {
      // Reading the Yes button works for a click on either button, because the two are mutually
      // exclusive.
      settings.IsAutoExportEnabled = rbAutoExportYes.IsChecked.Value;
    }
  }
}
