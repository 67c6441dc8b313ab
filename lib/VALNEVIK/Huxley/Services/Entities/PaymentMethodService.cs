/*
 * Adds two things to the generic store: a case-insensitive lookup by description, and a check that
 * each saved description is filled in and unique among the stored methods.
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
    /// <summary>Stores payment method records in the company file.</summary>
    public class PaymentMethodService : StoreService<IPaymentMethod, PaymentMethod>, IPaymentMethodService
    {
        public PaymentMethodService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The stored method of that id; id 0, details' method when none is chosen, is a method with no description.</summary>
        public override IPaymentMethod GetItemById(int id)
        {
            return id == 0 ? GetNewItem() : base.GetItemById(id);
        }

        public IPaymentMethod GetPaymentMethodByDescription(string description)
        {
            // Uses the same current-culture, case-ignoring comparison as Validate, so it finds the
            // record a duplicate check would match; it returns null when nothing matches.
            return GetAllItems().FirstOrDefault(m => string.Equals(m.Description, description, StringComparison.CurrentCultureIgnoreCase));
        }

        protected override IEnumerable<IValidationResult> Validate(IPaymentMethod item)
        {
            // A blank description stops at the first error, so it is never also reported as a
            // duplicate.
            if (string.IsNullOrWhiteSpace(item.Description))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "The payment method is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Description, item.Description, StringComparison.CurrentCultureIgnoreCase)))
            {
                // The item's own record is skipped by id, so saving a method again unchanged
                // passes.
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "This payment method exists already.");
            }
        }
    }
}
