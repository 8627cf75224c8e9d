/*
 * Wraps Invoke and BeginInvoke for callbacks; Invoke can also return the callback's result.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IDispatcher
{
  void Invoke(Action callback);
  TResult Invoke<TResult>(Func<TResult> callback);

  void BeginInvoke(Action callback);
}
