/*
 * One validation result that cannot change apart from BusinessObject and Parameters. The
 * constructor turns a null property name or message into an empty string, and the code defaults to
 * 0 and the target to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    public class ValidationResult : IValidationResult
    {
        public ValidationResult(Severity severity, string propertyName, string message, int code = 0, object target = null)
        {
            Severity = severity;
            PropertyName = propertyName ?? string.Empty;
            Message = message ?? string.Empty;
            Code = code;
            Target = target;
        }

        public int Code { get; }
        public Severity Severity { get; }
        public string Message { get; }
        public string PropertyName { get; }
        public object Target { get; }

        private object _businessObject;

        /// <summary>The record the result is about; the target unless another is set.</summary>
        public object BusinessObject
        {
            // While unset, this falls back to Target: a result made with target t returns t until
            // another object is set, and setting null brings t back.
            get { return _businessObject ?? Target; }
            set { _businessObject = value; }
        }

        public object[] Parameters { get; set; }
    }
}
