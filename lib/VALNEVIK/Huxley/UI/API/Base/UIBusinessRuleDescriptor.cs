/*
 * Immutable description of one business rule bound to a property of a type, made of a rule tag and
 * key–value parameters.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public class UIBusinessRuleDescriptor : IUIBusinessRuleDescriptor
    {
        public UIBusinessRuleDescriptor(Type objectType, string propertyName, string ruleTag, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            ObjectType = objectType;
            PropertyName = propertyName;
            RuleTag = ruleTag;
            Parameters = parameters;
        }

        /// <summary>
        /// Copies the tag and parameters from a core rule descriptor. rule must not be null, or
        /// reading its members for the chained constructor throws NullReferenceException.
        /// </summary>
        public UIBusinessRuleDescriptor(Type objectType, string propertyName, VALNEVIK.Huxley.API.Core.Validation.IBusinessRuleDescriptor rule)
            : this(objectType, propertyName, rule.RuleTag, rule.Parameters)
        {
        }

        public Type ObjectType { get; }
        public string PropertyName { get; }
        public string RuleTag { get; }
        public IEnumerable<KeyValuePair<string, string>> Parameters { get; }
    }
}
