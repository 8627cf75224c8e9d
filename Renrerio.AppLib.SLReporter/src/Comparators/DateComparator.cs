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
    DateTime today2 = today.Day == 1 ? today.AddDays(-1) : today;

    return date.Year == today2.Year && date.Month == today2.Month;
  }

  public bool IsLastMonth(DateTime date)
  {
    DateTime today = _clock.Today().AddMonths(-1);

    // The date with the same day number as today, one month back, is left out. For example, on 15
    // April, 15 March is excluded.
    return date.Year == today.Year && date.Month == today.Month && date.Day != today.Day;
  }

  public bool IsOtherMonth(DateTime date)
  {
    return !IsToday(date) && !IsThisMonth(date);
  }
}
