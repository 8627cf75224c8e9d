/*
 * Turns a date into a string, taking a Settings object as a second input.
 */
using System;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IDateFormatterService
{
  string FormatDate(
    DateTime dateValue,
    Settings settings
  );
}
