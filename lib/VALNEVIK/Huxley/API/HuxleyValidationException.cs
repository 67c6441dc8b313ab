/*
 * Turns a set of validation results into one exception whose message lists them, one per line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised by a service when a business object breaks its rules.</summary>
    public class HuxleyValidationException : Exception
    {
        /// <summary>
        /// Null results give an empty list and an empty message; the sequence is enumerated twice,
        /// once for the message and once for the copy, so a lazy query runs twice.
        /// </summary>
        public HuxleyValidationException(IEnumerable<IValidationResult> validationResults)
            : base(string.Join(Environment.NewLine, (validationResults ?? Enumerable.Empty<IValidationResult>()).Select(r => r.Message)))
        {
            ValidationResults = (validationResults ?? Enumerable.Empty<IValidationResult>()).ToList();
        }

        public IList<IValidationResult> ValidationResults { get; }
    }
}
