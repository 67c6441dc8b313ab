/*
 * Keeps the values of custom lists. It checks each name against the list it belongs to, and on
 * every save copies that list's type and index onto the value.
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
    public class CustomListValueService : StoreService<ICustomListValue, CustomListValue>, ICustomListValueService
    {
        public CustomListValueService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override void OnSaving(CustomListValue record)
        {
            // First throws when no custom list has this id, the case Validate reports as an error.
            // Type and Index are taken from the list on each save, so they follow the list's
            // current values.
            var list = Database.Table<CustomList>().First(l => l.Id == record.CustomListId);
            record.ListType = (int)list.Type;
            record.ListIndex = list.Index;
        }

        protected override IEnumerable<IValidationResult> Validate(ICustomListValue item)
        {
            // Names need only be unique within one list and are compared case-sensitively; the
            // same name may appear in another list.
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICustomListValue.Name), "A custom list value needs a name.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.CustomListId == item.CustomListId && r.Name == item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICustomListValue.Name), "This custom list already has this value.");
            }
            if (Database.Table<CustomList>().All(l => l.Id != item.CustomListId))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICustomListValue.CustomListId), "The custom list does not exist.");
            }
        }
    }
}
