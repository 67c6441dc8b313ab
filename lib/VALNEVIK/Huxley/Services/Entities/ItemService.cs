using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class ItemService : StoreService<IItem, Item>, IItemService
    {
        public ItemService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IItem item)
        {
            if (string.IsNullOrWhiteSpace(item.ItemNumber))
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.ItemNumber), "An item needs an item number.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.ItemNumber == item.ItemNumber))
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.ItemNumber), "Another item has this item number.");
            }
            if (!item.IsSold && !item.IsBought && !item.IsInventory)
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.IsSold), "An item must be bought, sold or inventoried.");
            }
        }
    }
}
