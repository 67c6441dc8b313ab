/*
 * Loads one inventory item into an ItemContainer and writes it back. CreateContainer pairs the
 * service's item with shared lookups. GetContainerObject then works out stock figures from item
 * movements, locations and open order lines. Saving goes through the item service first, so the
 * registers and the stored picture can be tied to the saved item's id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The context of an inventory item screen: holds the item with its picture, history, stock
    /// figures and the custom lists and price levels it is shown with, and saves them together.
    /// </summary>
    public class ItemContext : ContainerProcessContext<IItemContainer>
    {
        public ItemContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ItemContext(IUIContext context) : base(context)
        {
        }

        /// <summary>A new item of the product, with what its screen shows it with.</summary>
        public IItemContainer GetNewContainerObject(ProductCode productCode)
        {
            // A new item gets the same lookups as a stored one but no stock figures; those are
            // only worked out in GetContainerObject.
            Container = CreateContainer(CreateService<IIntItemService>().GetNewItem());
            return Container;
        }

        /// <summary>The stored item with its picture and stock figures; null when no such item is stored.</summary>
        public IItemContainer GetContainerObject(int itemId)
        {
            var item = CreateService<IIntItemService>().GetItemById(itemId);
            if (item == null)
            {
                // Container is cleared as well, so the context no longer holds an item from an
                // earlier load.
                Container = null;
                return null;
            }
            var container = CreateContainer(item);
            var image = Database.Table<StoredItemImage>().FirstOrDefault(i => i.ItemId == itemId);
            // With no stored picture ItemImage stays null; otherwise the row is passed through
            // Database.Copy rather than assigned directly.
            container.ItemImage = image == null ? null : Database.Copy(image);
            var movements = Database.Table<ItemMovement>().Where(m => m.ItemId == itemId).ToList();
            // On-hand quantity and value total every movement of the item, with no date limit. For
            // example, a receipt of 10 worth 50 and a sale of -3 worth -15 give 7 on hand worth
            // 35.
            container.OnHandQuantity = movements.Sum(m => m.Quantity);
            container.CurrentValue = movements.Sum(m => m.Amount);
            var locations = Database.Table<Location>().OrderBy(l => l.Identifier).ToList();
            // Movements with no location count toward the primary location. With no primary
            // location the fallback id is 0, so those movements only land on a location whose id
            // is 0.
            var primary = locations.FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            // One summary per location in identifier order, including locations the item never
            // moved through, which show quantity 0.
            container.ItemLocationSummary = locations.Select(l => (IItemLocationSummary)new ItemLocationSummary
            {
                LocationId = l.Id,
                LocationIdentifier = l.Identifier,
                LocationName = l.Name,
                Quantity = movements.Where(m => (m.LocationId ?? primary) == l.Id).Sum(m => m.Quantity)
            }).ToList();
            var orderLines = Database.FindAll<IItemOrderLine>().Where(l => l.ItemId == itemId).ToList();
            // Outstanding quantities split by order kind: purchase order lines feed on-order, and
            // every other order line feeds committed.
            container.OnOrderQuantity = orderLines.Where(l => l.IsPurchaseOrder).Sum(l => l.OutstandingQuantity);
            container.OnCommittedQuantity = orderLines.Where(l => !l.IsPurchaseOrder).Sum(l => l.OutstandingQuantity);
            // Assigned only after every figure is filled, so an exception above leaves the
            // previous Container in place.
            Container = container;
            return Container;
        }

        private ItemContainer CreateContainer(IItem item)
        {
            // Only item-type custom lists are kept, in Index order, and values only for those
            // lists' ids.
            var lists = Database.Table<CustomList>().Where(l => l.Type == CustomListType.Item).OrderBy(l => l.Index).Select(Database.Copy).ToList();
            var listIds = lists.Select(l => l.Id).ToList();
            // When Settings has no custom field names, three default labels are used; price levels
            // are every item from the price level service.
            return new ItemContainer
            {
                Item = item,
                CustomFields = Settings.ItemCustomFieldNames ?? new List<string> { "Custom Field #1", "Custom Field #2", "Custom Field #3" },
                CustomLists = lists,
                CustomListValues = Database.Table<CustomListValue>().Where(v => listIds.Contains(v.CustomListId)).Select(Database.Copy).ToList(),
                PriceLevels = CreateService<IPriceLevelService>().GetAllItems().ToList()
            };
        }

        /// <summary>Saves the item, then its edited history under its id, and its picture: kept, replaced or removed.</summary>
        protected override object SaveContainer(IItemContainer container)
        {
            var service = CreateService<IIntItemService>();
            var item = container.Item;
            // From here on the returned item, not the one passed in, is used, since the registers
            // and picture below are tied to saved.Id.
            var saved = item.IsNew ? service.InsertItem(item) : service.UpdateItem(item);

            var registers = CreateService<IIntItemRegisterService>();
            // A null register list saves nothing; each register is pointed at the saved item, then
            // inserted or updated according to its own IsNew.
            foreach (var register in container.ItemRegisters ?? new List<IItemRegister>())
            {
                register.ItemId = saved.Id;
                if (register.IsNew)
                {
                    registers.InsertItem(register);
                }
                else
                {
                    registers.UpdateItem(register);
                }
            }

            var images = Database.Table<StoredItemImage>();
            var stored = images.FirstOrDefault(i => i.ItemId == saved.Id);
            // Removal happens only when a picture is stored. When RemoveItemImage is set but
            // nothing is stored, the branch below still writes a container picture whose ItemImage
            // is set.
            if (container.RemoveItemImage && stored != null)
            {
                images.Remove(stored);
            }
            else if (container.ItemImage != null && container.ItemImage.ItemImage != null)
            {
                if (stored == null)
                {
                    // The new row takes its id from Database.NextId.
                    images.Add(new StoredItemImage { Id = Database.NextId<StoredItemImage>(), ItemId = saved.Id, ItemImage = container.ItemImage.ItemImage });
                }
                else
                {
                    stored.ItemImage = container.ItemImage.ItemImage;
                }
            }
            // One save after the image step writes the image table changes; the item and registers
            // already went through their services.
            Database.Save();

            // The container is handed the returned item, and the same item is the save result.
            container.Item = saved;
            return saved;
        }
    }
}
