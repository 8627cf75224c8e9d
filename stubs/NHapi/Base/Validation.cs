// Stands in for NHapi's NHapi.Base.validation (ValidationException) and
// NHapi.Base.validation.impl (DefaultValidation): value rules checked while a message is encoded.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NHapi.Base.Model;

namespace NHapi.Base.validation
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }
    }
}

namespace NHapi.Base.validation.impl
{
    /// <summary>Rules for primitive values by data type: numbers (NM), sequence ids (SI) and times (DTM).</summary>
    public class DefaultValidation
    {
        private static readonly Dictionary<string, Regex> Rules = new()
        {
            ["NM"] = new Regex(@"^[+-]?(\d+\.?\d*|\.\d+)$"),
            ["SI"] = new Regex(@"^\d+$"),
            ["DTM"] = new Regex(@"^\d{4}(\d{2}){0,5}(\.\d{1,4})?([+-]\d{4})?$"),
        };

        /// <summary>Throws ValidationException when a non-empty value breaks its type's rule.</summary>
        public virtual void Test(AbstractPrimitive value, string location)
        {
            if (!string.IsNullOrEmpty(value.Value) && Rules.TryGetValue(value.GetType().Name, out Regex rule) && !rule.IsMatch(value.Value))
                throw new validation.ValidationException($"'{value.Value}' is not a valid {value.GetType().Name} value at {location}");
        }
    }
}
