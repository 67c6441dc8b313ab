/*
 * Lifecycle and outcome states of an object's validation. Idle is zero and therefore the default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum ObjectValidationState
    {
        Idle,
        InProgress,
        ValidationFailure,
        Complete,
        DoNotValidate,
        Warning,
        SuppressValidation,
        Valid
    }
}
