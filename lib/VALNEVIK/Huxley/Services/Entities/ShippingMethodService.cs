/*
 * Checks shipping method records before they are stored in the company file, on top of what
 * StoreService provides. A description is required, and no two shipping methods may share one.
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
    /// <summary>Stores shipping method records in the company file.</summary>
    public class ShippingMethodService : StoreService<IShippingMethod, ShippingMethod>, IShippingMethodService
    {
        public ShippingMethodService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IShippingMethod item)
        {
            if (string.IsNullOrWhiteSpace(item.Description))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "The shipping method is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Description, item.Description, StringComparison.CurrentCultureIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "This shipping method exists already.");
            }
        }
    }
}
