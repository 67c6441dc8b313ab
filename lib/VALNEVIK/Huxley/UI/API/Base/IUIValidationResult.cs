/*
 * Describes one validation result: the object and property it concerns, its severity and message,
 * and numeric codes with message parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIValidationResult
    {
        IUIValidatable UIObject { get; }
        string PropertyName { get; }
        Severity Severity { get; }
        string Message { get; }
        int Code { get; }
        VALNEVIK.Huxley.UI.API.Enums.UIValidationCode PrimaryCode { get; }
        int SecondaryCode { get; }
        object[] Parameters { get; }
    }
}
