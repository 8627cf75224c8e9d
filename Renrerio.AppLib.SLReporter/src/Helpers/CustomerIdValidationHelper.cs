using System;
using System.Linq;

namespace Renrerio.AppLib.SLReporter.Helpers;

internal class CustomerIdValidationHelper
{
  public static bool HasValue(string customerId)
  {
    return !String.IsNullOrWhiteSpace(customerId);
  }

  /// <summary>
  /// The id is sent as the cloud's authorization header: letters, digits and '-' only.
  /// </summary>
  public static bool IsCorrectFormat(string customerId)
  {
    return customerId.Trim().All(c => char.IsLetterOrDigit(c) || c == '-');
  }

  public static bool IsCustomerIdValid(string customerId)
  {
    return HasValue(customerId) && IsCorrectFormat(customerId);
  }
}
