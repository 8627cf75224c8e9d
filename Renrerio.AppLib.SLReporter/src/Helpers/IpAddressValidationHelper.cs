using System;
using System.Linq;

namespace Renrerio.AppLib.SLReporter.Helpers;

internal class IpAddressValidationHelper
{
  public static bool HasValue(string ipAddress)
  {
    return !String.IsNullOrEmpty(ipAddress);
  }

  /// <summary>
  /// An IPv4 address in dotted form: four numbers 0 to 255, digits only, e.g. "192.168.0.10".
  /// </summary>
  public static bool IsCorrectFormat(string ipAddress)
  {
    string[] parts = ipAddress.Split('.');
    return parts.Length == 4 && parts.All(part => part.Length > 0 && part.Length <= 3 && part.All(char.IsDigit) && int.Parse(part) <= 255);
  }

  public static bool IsIpAddressValid(string ipAddress)
  {
    return HasValue(ipAddress) && IsCorrectFormat(ipAddress);
  }
}
