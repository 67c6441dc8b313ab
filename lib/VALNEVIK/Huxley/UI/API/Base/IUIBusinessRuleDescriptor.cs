using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// One business rule on a property of a UI model, such as "CommonBusinessRules.StringMaxLength"
    /// with the length as its first parameter.
    /// </summary>
    public interface IUIBusinessRuleDescriptor
    {
        Type ObjectType { get; }
        string PropertyName { get; }
        string RuleTag { get; }
        IEnumerable<KeyValuePair<string, string>> Parameters { get; }
    }
}
