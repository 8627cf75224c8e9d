/*
 * A single refresh call, with the type parameter limited to UIElement types.
 */
using System.Windows;

namespace Renrerio.AppLib.SLReporter.Interfaces;

internal interface ISourceUpdater<T> where T : UIElement
{
  void UpdateSources();
}
