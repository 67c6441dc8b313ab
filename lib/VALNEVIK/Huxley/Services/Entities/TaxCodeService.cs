/*
 * Checks tax code records before StoreService stores or deletes them. Saving requires a unique
 * code, a rate in range and, where given, accounts that exist. Deleting is refused while stored
 * transactions or recurring templates still point at the code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Combine;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class TaxCodeService : StoreService<ITaxCode, TaxCode>, ITaxCodeService
    {
        public TaxCodeService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(ITaxCode item)
        {
            if (string.IsNullOrWhiteSpace(item.Code))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.Code), "A tax code is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.Code == item.Code))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.Code), "This tax code is already used.");
            }
            // Both bounds are allowed, so 0 and 100 pass.
            if (item.Rate < 0 || item.Rate > 100)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.Rate), "The rate must be between 0 and 100 percent.");
            }
            // The account ids are optional. A null id is not checked, but a set id must match a
            // stored Account.
            var accounts = Database.Table<Account>();
            if (item.CollectedAccountId.HasValue && accounts.All(a => a.Id != item.CollectedAccountId))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.CollectedAccountId), "The account for tax collected does not exist.");
            }
            if (item.PaidAccountId.HasValue && accounts.All(a => a.Id != item.PaidAccountId))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.PaidAccountId), "The account for tax paid does not exist.");
            }
        }

        /// <summary>A tax code that stored transactions or recurring templates name (on their lines, as their freight's code, ...) cannot be deleted,
        /// as a template records its code again on each transaction it makes.</summary>
        protected override IEnumerable<IValidationResult> ValidateDelete(ITaxCode item)
        {
            // Every stored business event and template is searched for a property whose name ends
            // in "TaxCodeId" and that holds this code's Id.
            if (StoredReferences.Name(Database.FindAll<IBusinessEventBase>().Concat<object>(Database.FindAll<IBusinessEventTemplate>()), new Regex("TaxCodeId$"), item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITaxCode.Code), "A tax code used in transactions cannot be deleted.");
            }
        }
    }
}
