/*
 * Carries a save's warnings to listeners of ProcessValidationMessages. The caller sets Proceed
 * first, and a listener clears it to stop the save.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class ProcessValidationMessageArgs : IUIProcessValidationMessageArgs
    {
        public ProcessValidationMessageArgs(IEnumerable<IUIValidationResult> validationMessages)
        {
            ValidationMessages = validationMessages;
        }

        public IEnumerable<IUIValidationResult> ValidationMessages { get; }

        public bool Proceed { get; set; }
    }
}
