using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>A rule a service declares on a property of a business object, such as a maximum length.</summary>
    public interface IBusinessRuleDescriptor
    {
        Type ObjectType { get; }
        string PropertyName { get; }
        string RuleTag { get; }
        IEnumerable<KeyValuePair<string, string>> Parameters { get; }
    }
}
