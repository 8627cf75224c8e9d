/*
 * Accepts a port string only if it is non-empty and parses to a value from 1025 through 65535.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Helpers;

internal class PortNumberValidationHelper
{
  public static bool HasValue(string portNumber)
  {
    return !String.IsNullOrEmpty(portNumber);
  }

  public static bool IsCorrectRange(string portNumber)
  {
    // A failed parse leaves port at 0, which falls outside the accepted range.
    int.TryParse(portNumber, out int port);
    return port > 1024 && port < 65536;
  }
  public static bool IsPortNumberValid(string portNumber)
  {
    return HasValue(portNumber) && IsCorrectRange(portNumber);
  }
}
