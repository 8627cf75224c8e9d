/*
 * Supplies the current moment and the current date as separate calls.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IClock
{
  DateTime Now();
  DateTime Today();
}
