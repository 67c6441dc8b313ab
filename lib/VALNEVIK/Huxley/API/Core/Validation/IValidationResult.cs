using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>A rule's verdict on one property of a business object.</summary>
    public interface IValidationResult
    {
        int Code { get; }
        Severity Severity { get; }
        string Message { get; }
        string PropertyName { get; }
        object Target { get; }
        /// <summary>The record the result is about, as shown to the user.</summary>
        object BusinessObject { get; set; }
        object[] Parameters { get; }
    }
}
