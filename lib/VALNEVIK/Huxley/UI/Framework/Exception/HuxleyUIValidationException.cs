/*
 * Exception that carries a list of validation results, with a message built from their messages,
 * one per line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.Exception
{
    /// <summary>Validation results the UI must show before a save can go on.</summary>
    public class HuxleyUIValidationException : System.Exception
    {
        /// <summary>
        /// Null results give an empty message and an empty list. The sequence is enumerated twice:
        /// once for the message and once for the list.
        /// </summary>
        public HuxleyUIValidationException(IEnumerable<IUIValidationResult> validationResults)
            : base(string.Join(Environment.NewLine, (validationResults ?? Enumerable.Empty<IUIValidationResult>()).Select(r => r.Message)))
        {
            ValidationResults = (validationResults ?? Enumerable.Empty<IUIValidationResult>()).ToList();
        }

        public IList<IUIValidationResult> ValidationResults { get; }
    }
}
