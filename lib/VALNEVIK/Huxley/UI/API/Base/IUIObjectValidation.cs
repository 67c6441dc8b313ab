using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The state of the validation running in a context, and its change.</summary>
    public interface IUIObjectValidation
    {
        ObjectValidationState ValidationStatus { get; }
        event EventHandler OnValidationStatusChanged;
        IDisposable CreateValidationStatusScope(ObjectValidationState state);
    }
}
