/*
 * Sorts combo box items by their Content text using the alphanumeric ordering; a null item passes
 * null content into that comparison.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Renrerio.AppLib.SLReporter.Comparators;

public class ComboBoxItemsComparator : IComparer<ComboBoxItem>
{
  private static readonly AlphanumericComparator AlphanumericComparator = new();

  public int Compare(
    System.Windows.Controls.ComboBoxItem one,
    System.Windows.Controls.ComboBoxItem two
    )
  {
    return AlphanumericComparator.Compare((string?)one?.Content, (string?)two?.Content);
  }
}
