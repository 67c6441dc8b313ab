/*
 * Relies on StoreService for storage and adds only the name rule, which Validate checks against
 * the stored records.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The bank feed rules kept in the company file; a rule needs a name no other rule has.</summary>
    public class BankFeedRuleService : StoreService<IBankFeedRule, BankFeedRule>, IBankFeedRuleService
    {
        public BankFeedRuleService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IBankFeedRule item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBankFeedRule.Name), "A rule name is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Name, item.Name, System.StringComparison.OrdinalIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBankFeedRule.Name), "Another rule has this name.");
            }
        }
    }
}
