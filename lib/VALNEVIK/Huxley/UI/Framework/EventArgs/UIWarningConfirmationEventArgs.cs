/*
 * Event data that carries warnings for confirmation. Proceed starts false until a handler sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.EventArgs
{
    /// <summary>Warnings put to the user; Proceed says whether the user agreed.</summary>
    public class UIWarningConfirmationEventArgs : System.EventArgs, IUIWarningConfirmationEventArgs
    {
        public UIWarningConfirmationEventArgs(IEnumerable<IUIValidationResult> warnings)
        {
            // A null sequence becomes an empty list. ToList copies the input, so later changes to
            // the source do not reach Warnings.
            Warnings = (warnings ?? Enumerable.Empty<IUIValidationResult>()).ToList();
        }

        public IList<IUIValidationResult> Warnings { get; }
        public bool Proceed { get; set; }
    }
}
