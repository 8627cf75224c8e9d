/*
 * Orders profiles by name with a culture-sensitive, case-sensitive comparison, in which a null
 * profile or name sorts first.
 */
using System;
using System.Collections.Generic;
using Renrerio.ClassLibrary.SLDataStore.Interfaces;

namespace Renrerio.AppLib.SLReporter.Comparators;

public class ProfileComparator : IComparer<IProfile>
{
  public int Compare(IProfile? first, IProfile? second)
  {
    return String.Compare(first?.Name, second?.Name);
  }
}
