/*
 * Keeps price levels in the company file through the shared store service, adding one check on
 * save: the name must not be blank and must differ from every other level's name, ignoring case
 * under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores price level records in the company file.</summary>
    public class PriceLevelService : StoreService<IPriceLevel, PriceLevel>, IPriceLevelService
    {
        public PriceLevelService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IPriceLevel item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "The price level name is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Name, item.Name, StringComparison.CurrentCultureIgnoreCase)))
            {
                // The level's own Id is skipped, so saving it again under its unchanged name
                // passes, and a blank name reports only the missing-name error.
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "This price level name is used already.");
            }
        }
    }
}
