/*
 * Keeps custom field names through the StoreService base, with one rule: the name must not be
 * blank.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores the names of the custom fields.</summary>
    public class CustomFieldService : StoreService<ICustomField, CustomField>, ICustomFieldService
    {
        public CustomFieldService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(ICustomField item)
        {
            // Whitespace-only names count as blank; duplicate names are not checked.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICustomField.Name), "A custom field needs a name.");
            }
        }
    }
}
