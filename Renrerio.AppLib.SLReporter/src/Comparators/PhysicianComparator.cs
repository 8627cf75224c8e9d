/*
 * Orders physician profiles by name, ignoring case; when either argument is not a PhyProfile, the
 * result is -1.
 */
using System;
using System.Collections;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Comparators;

public class PhysicianComparator: IComparer
{
  public int Compare(object x, object y)
  {
    PhyProfile? left = x as PhyProfile;
    if (left == null)
      return -1;

    PhyProfile? right = y as PhyProfile;
    if (right == null)
      return -1;

    return String.Compare(left.Name, right.Name, true);
  }
}
