/*
 * Orders technicians by name using the alphanumeric ordering and breaks ties on email; a
 * non-Technician argument yields -1.
 */
using System.Collections;
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter.Comparators;

public class TechnicianComparator: IComparer
{
  private static readonly AlphanumericComparator AlphanumericComparator = new();

  public int Compare(object x, object y)
  {
    Technician? left = x as Technician;
    if (left == null)
      return -1;

    Technician? right = y as Technician;
    if (right == null)
      return -1;

    int nameComparison = AlphanumericComparator.Compare(left.Name, right.Name);
    if (nameComparison != 0)
    {
      return nameComparison;
    }

    // The names are equal at this point, so comparing name plus email orders by the email part;
    // for example, "Ann"+"a" sorts before "Ann"+"b".
    return AlphanumericComparator.Compare(left.Name + left.Email, right.Name + right.Email);
  }
}
