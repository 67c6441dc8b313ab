using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Framework.BusinessRules
{
    public static class BusinessRuleDescriptorExtensions
    {
        /// <summary>The number a rule of the tag is set to (such as a greatest length), or the default when there is no such rule.</summary>
        public static int GetRuleParameter(this IEnumerable<UIBusinessRuleDescriptor> rules, string ruleTag, int defaultValue)
        {
            int value;
            var parameter = rules.Where(r => r.RuleTag == ruleTag).SelectMany(r => r.Parameters ?? Enumerable.Empty<KeyValuePair<string, string>>()).Select(p => p.Value).FirstOrDefault();
            return int.TryParse(parameter, out value) ? value : defaultValue;
        }
    }
}
