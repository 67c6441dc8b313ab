using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Warnings put to the user before a save or delete goes on.</summary>
    public interface IUIWarningConfirmationEventArgs
    {
        IList<IUIValidationResult> Warnings { get; }
        bool Proceed { get; set; }
    }
}
