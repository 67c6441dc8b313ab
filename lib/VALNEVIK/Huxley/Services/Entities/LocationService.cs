/*
 * Stores locations, requiring a unique location ID and increasing the record's change counter on
 * every save.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class LocationService : StoreService<ILocation, Location>, ILocationService
    {
        public LocationService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override void OnSaving(Location record)
        {
            // Runs whenever OnSaving is called for the record, so the counter grows by one with
            // each save.
            record.ChangeCtr++;
        }

        protected override IEnumerable<IValidationResult> Validate(ILocation item)
        {
            // An ID made only of spaces counts as missing. The duplicate check compares exact
            // strings and skips the location's own record by id.
            if (string.IsNullOrWhiteSpace(item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(ILocation.Identifier), "A location ID is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.Identifier == item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(ILocation.Identifier), "This location ID is already used.");
            }
        }
    }
}
