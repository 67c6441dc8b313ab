using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Warnings a service raised; Proceed says whether to go on in spite of them.</summary>
    public class WarningsConfirmationEventArgs : EventArgs
    {
        public WarningsConfirmationEventArgs(IEnumerable<IValidationResult> warnings)
        {
            Warnings = (warnings ?? Enumerable.Empty<IValidationResult>()).ToList();
        }

        public IList<IValidationResult> Warnings { get; }
        public bool Proceed { get; set; }
    }
}
