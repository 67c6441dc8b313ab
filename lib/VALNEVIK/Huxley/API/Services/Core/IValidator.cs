using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Checks a business object against its rules, for all properties or the named ones.</summary>
    public interface IValidator
    {
        IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames);
    }
}
