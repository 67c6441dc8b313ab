/*
 * Finds a custom list by its type and index, and adds a record the first time a position is asked
 * for. A type's lists are gathered by asking for each index in turn. Validate overrides the base
 * check and only requires a name.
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
    /// <summary>Stores the names of the custom lists: three of each card kind and of items; a list not yet named is kept as "Custom List #n" when first asked for.</summary>
    public class CustomListService : StoreService<ICustomList, CustomList>, ICustomListService
    {
        public CustomListService(CompanyFileDatabase database) : base(database)
        {
        }

        public ICustomList GetCustomListByTypeIndex(CustomListType type, int index)
        {
            var list = Records.FirstOrDefault(r => r.Type == type && r.Index == index);
            if (list == null)
            {
                // The default name counts from one, so index 0 becomes "Custom List #1" and index
                // 2 becomes "Custom List #3".
                list = new CustomList { Id = Database.NextId<CustomList>(), Type = type, Index = index, Name = "Custom List #" + (index + 1) };
                Records.Add(list);
                // Saving at once means later lookups find this row instead of adding another.
                Database.Save();
            }
            return Database.Copy(list);
        }

        public IEnumerable<ICustomList> GetCustomListByType(CustomListType type)
        {
            // Asks for indexes 0, 1 and 2, so a first call for a type may create and save up to
            // three records.
            return Enumerable.Range(0, 3).Select(i => GetCustomListByTypeIndex(type, i)).ToList();
        }

        protected override IEnumerable<IValidationResult> Validate(ICustomList item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICustomList.Name), "A custom list needs a name.");
            }
        }
    }
}
