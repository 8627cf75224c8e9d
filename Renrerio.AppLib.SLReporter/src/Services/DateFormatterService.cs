/*
 * Formats a date with the Settings.DateFormat pattern, using the current thread's culture for
 * names and separators.
 */
using System;
using Renrerio.AppLib.SLReporter.Interfaces;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Services
{
  public class DateFormatterService : IDateFormatterService
  {
    public string FormatDate(DateTime dateValue, Settings settings)
    {
      return dateValue.ToString(settings.DateFormat);
    }
  }
}
