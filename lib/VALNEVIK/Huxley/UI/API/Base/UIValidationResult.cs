using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// A validation message for one property of a UI object. Made with no message, it is the blank
    /// result that clears an earlier message of that property.
    /// </summary>
    public class UIValidationResult : IUIValidationResult
    {
        /// <summary>The validation state flag of an error.</summary>
        public const ValidationState ERROR = ValidationState.Invalid;

        public UIValidationResult(IUIValidatable uiObject, string propertyName)
            : this(uiObject, propertyName, Severity.Valid, string.Empty, 0)
        {
        }

        public UIValidationResult(IUIValidatable uiObject, string propertyName, IValidationResult result)
            : this(uiObject, propertyName, result.Severity, result.Message, result.Code)
        {
            Parameters = result.Parameters;
        }

        public UIValidationResult(IUIValidatable uiObject, string propertyName, Severity severity, string message, int code = 0)
        {
            UIObject = uiObject;
            PropertyName = propertyName ?? string.Empty;
            Severity = severity;
            Message = message ?? string.Empty;
            Code = code;
        }

        /// <summary>A result of a screen's own check, its message taken from the code when none is given.</summary>
        public UIValidationResult(IUIValidatable uiObject, string propertyName, Severity severity, VALNEVIK.Huxley.UI.API.Enums.UIValidationCode code, object message, UIViewType viewType)
            : this(uiObject, propertyName, severity, message as string ?? string.Format(VALNEVIK.Huxley.UI.Utilities.EnumExtensions.GetLocalisedText(code), message as object[] ?? new object[0]), 0)
        {
            PrimaryCode = code;
        }

        /// <summary>A result known by its code and the values it names; a service's message is its third value.</summary>
        public UIValidationResult(IUIValidatable uiObject, string propertyName, Severity severity, int code, object[] parameters, UIViewType viewType)
            : this(uiObject, propertyName, severity, parameters?.Length > 2 ? parameters[2] as string : null, code)
        {
            Parameters = parameters;
        }

        /// <summary>Another result moved onto a property of a UI object.</summary>
        public UIValidationResult(IUIValidatable uiObject, string propertyName, IUIValidationResult result)
            : this(uiObject, propertyName, result.Severity, result.Message, result.Code)
        {
            PrimaryCode = result.PrimaryCode;
        }

        public IUIValidatable UIObject { get; }
        public string PropertyName { get; }
        public Severity Severity { get; }
        public string Message { get; }
        public int Code { get; }

        /// <summary>The area of the program the result comes from; its code is the secondary code.</summary>
        public VALNEVIK.Huxley.UI.API.Enums.UIValidationCode PrimaryCode { get; set; }

        public int SecondaryCode => Code;

        /// <summary>The values the result names, such as the ids of the records it is about.</summary>
        public object[] Parameters { get; }

        public override string ToString() => Message;
    }
}
