using System.Globalization;
using System.Windows.Controls;
using Renrerio.AppLib.SLReporter.Helpers;

namespace Renrerio.AppLib.SLReporter.Validator;

/// <summary>
/// Binding rules of the settings pages (cloud customer id, EHR address and port), through the helpers
/// that PopupSettings checks again on save.
/// </summary>
public class CustomerIdValidator : ValidationRule
{
  public override ValidationResult Validate(object value, CultureInfo cultureInfo)
  {
    return CustomerIdValidationHelper.IsCustomerIdValid(value as string)
      ? ValidationResult.ValidResult
      : new ValidationResult(false, "A customer ID of letters, digits and '-' is required");
  }
}

public class IpAddressValidator : ValidationRule
{
  public override ValidationResult Validate(object value, CultureInfo cultureInfo)
  {
    return IpAddressValidationHelper.IsIpAddressValid(value as string)
      ? ValidationResult.ValidResult
      : new ValidationResult(false, "IP address is required");
  }
}

public class PortNumberValidator : ValidationRule
{
  public override ValidationResult Validate(object value, CultureInfo cultureInfo)
  {
    return PortNumberValidationHelper.IsPortNumberValid(value as string)
      ? ValidationResult.ValidResult
      : new ValidationResult(false, "A port number from 1025 to 65535 is required");
  }
}
