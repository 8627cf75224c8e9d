/*
 * Classifies dates relative to today, taking the reference day from the injected clock rather than
 * from system time.
 */
using System;
using Renrerio.AppLib.SLReporter.Interfaces;

namespace Renrerio.AppLib.SLReporter.Comparators;

public class DateComparator: IDateComparator
{
  private readonly IClock _clock;

  public DateComparator(IClock clock)
  {
    _clock = clock;
  }

  public bool IsToday(DateTime date)
  {
    return date.Date == _clock.Today().Date;
  }

  public bool IsThisMonth(DateTime date) {
    DateTime today = _clock.Today();
    // for the case of the first day of the month, use one day back
    DateTime referenceDay = today.Day == 1 ? today.AddDays(-1) : today;

    // For example, on 1 March the reference day is in February, so a February date counts as this
    // month and a March date does not.
    return date.Year == referenceDay.Year && date.Month == referenceDay.Month;
  }

  public bool IsLastMonth(DateTime date)
  {
    DateTime monthAgo = _clock.Today().AddMonths(-1);

    // For example, on 15 April every March date counts except 15 March, which is excluded by the
    // day check.
    return date.Year == monthAgo.Year && date.Month == monthAgo.Month && date.Day != monthAgo.Day;
  }

  public bool IsOtherMonth(DateTime date)
  {
    return !IsToday(date) && !IsThisMonth(date);
  }
}
