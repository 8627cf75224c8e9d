/*
 * Checks a type, given as a Type object, for PII fields and returns nothing.
 */
using System;

namespace Renrerio.AppLib.SLReporter.Interfaces;

public interface IDataValidationService
{
  void VerifyObjectDoesNotContainPIIFields(Type t);
}
