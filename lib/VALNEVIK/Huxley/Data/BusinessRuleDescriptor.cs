/*
 * Describes one business rule: the type and property it targets, a tag naming the rule, and its
 * string key-value parameters. Parameters starts as null.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessRuleDescriptor : IBusinessRuleDescriptor
    {
        public Type ObjectType { get; set; }
        public string PropertyName { get; set; }
        public string RuleTag { get; set; }
        public IEnumerable<KeyValuePair<string, string>> Parameters { get; set; }
    }
}
