/*
 * Turns the service's business rule descriptors into UI rule descriptors that name the given UI
 * type as their object. Each rule keeps its property name, tag and parameters. The private
 * descriptor class is a read-only holder for those four values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    public static class UIRuleConversion
    {
        /// <summary>The service's rules as rules of the UI model type that shows those properties.</summary>
        public static IEnumerable<IUIBusinessRuleDescriptor> ConvertBusRulesToUIRules(Type uiObjectType, IEnumerable<IBusinessRuleDescriptor> rules)
        {
            // Null rules give an empty list. The result is materialised at once, and each new
            // descriptor holds the same parameters sequence as its source rule, not a copy of it.
            return (rules ?? Enumerable.Empty<IBusinessRuleDescriptor>())
                .Select(r => (IUIBusinessRuleDescriptor)new UIBusinessRuleDescriptor(uiObjectType, r.PropertyName, r.RuleTag, r.Parameters))
                .ToList();
        }

        private class UIBusinessRuleDescriptor : IUIBusinessRuleDescriptor
        {
            public UIBusinessRuleDescriptor(Type objectType, string propertyName, string ruleTag, IEnumerable<KeyValuePair<string, string>> parameters)
            {
                ObjectType = objectType;
                PropertyName = propertyName;
                RuleTag = ruleTag;
                Parameters = parameters;
            }

            public Type ObjectType { get; }
            public string PropertyName { get; }
            public string RuleTag { get; }
            public IEnumerable<KeyValuePair<string, string>> Parameters { get; }
        }
    }
}
