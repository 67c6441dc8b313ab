/*
 * Stores referral sources, checking before each save that the description is filled and not used
 * by another source.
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
    /// <summary>Stores referral source records in the company file.</summary>
    public class ReferralSourceService : StoreService<IReferralSource, ReferralSource>, IReferralSourceService
    {
        public ReferralSourceService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IReferralSource item)
        {
            if (string.IsNullOrWhiteSpace(item.Description))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "The referral source is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Description, item.Description, StringComparison.CurrentCultureIgnoreCase)))
            {
                // Matching ignores case under the current culture and skips the source itself by
                // Id, so resaving it passes. Spaces are not trimmed, so Web and Web with a
                // trailing space both pass.
                yield return new ValidationResult(Severity.Error, nameof(item.Description), "This referral source exists already.");
            }
        }
    }
}
