/*
 * Yes-or-no tests that place a date as today, this month, last month or another month.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IDateComparator
{
  bool IsToday(DateTime dateToCompare);
  bool IsThisMonth(DateTime dateToCompare);
  bool IsLastMonth(DateTime dateToCompare);
  bool IsOtherMonth(DateTime dateToCompare);
}
