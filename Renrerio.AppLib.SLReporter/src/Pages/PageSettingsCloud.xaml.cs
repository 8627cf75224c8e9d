/*
 * Code-behind for the Cloud settings page. It binds to a CloudSettingsModel built from the parent
 * popup's Settings and keeps the customer ID text box's binding so the enable and disable buttons
 * can add or remove its validator. After each change it pushes the text to the source again so the
 * validation state updates at once.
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
  public partial class PageSettingsCloud
  {
    /// <summary>
    /// Both are cached so the button handlers can change the validation rules after construction.
    /// </summary>
    private BindingExpression customerIdBindingExpr;
    private Binding customerIdBinding;

    public PageSettingsCloud(PopupSettings parent)
    {
      if (parent == null)
        throw new ArgumentNullException();

      InitializeComponent();

      DataContext = new CloudSettingsModel(parent.Settings);

      customerIdBindingExpr = textCustomerId.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
      customerIdBinding = customerIdBindingExpr.ParentBinding;

      // The validator is attached at load only when Cloud upload is already on.
      if (parent.Settings.IsCloudUpload) customerIdBinding.ValidationRules.Add(new CustomerIdValidator());
    }

    private void Btn_DisableCloudUpload(object sender, RoutedEventArgs eventArgs)
    {
      customerIdBinding.ValidationRules.Clear();
      // Clearing the rules does not remove an error that is already shown, so ClearInvalid drops
      // it explicitly.
      Validation.ClearInvalid(customerIdBindingExpr);

      // With no rules left, this writes the current text to the source unchecked, so an empty
      // customer ID is accepted.
      customerIdBindingExpr.UpdateSource();
    }

    private void Btn_EnableCloudUpload(object sender, RoutedEventArgs eventArgs)
    {
      customerIdBinding.ValidationRules.Clear();
      customerIdBinding.ValidationRules.Add(new CustomerIdValidator());

      // Pushing the value now runs the new validator immediately instead of waiting for the next
      // edit.
      customerIdBindingExpr.UpdateSource();
    }
  }
}
