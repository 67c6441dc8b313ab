/*
 * Builds the list of sold, active items once and keeps it in Container until a save clears it, so
 * the next read rebuilds it with the saved prices. Costs come from the item movements table, which
 * is read whole into memory once per build and then filtered per item.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the set item prices list: the sold items with their costs and base selling prices.</summary>
    public class SetItemPricesListContext : ContainerProcessContext<ISetItemPricesListContainer>
    {
        public SetItemPricesListContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public SetItemPricesListContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// The sold items in item number order: average cost from the stock on hand and its value,
        /// last cost from the latest stock brought in.
        /// </summary>
        public new ISetItemPricesListContainer GetContainerObject()
        {
            if (Container == null)
            {
                var movements = Database.Table<ItemMovement>().ToList();
                Container = new SetItemPricesListContainer
                {
                    ItemPriceList = CreateService<IIntItemService>().GetAllItems().Where(i => i.IsSold && !i.IsInactive).OrderBy(i => i.ItemNumber).Select(i =>
                    {
                        var itemMovements = movements.Where(m => m.ItemId == i.Id).ToList();
                        // Stock on hand is the sum of all movement quantities, in and out.
                        var onHand = itemMovements.Sum(m => m.Quantity);
                        var lastIn = itemMovements.Where(m => m.Quantity > 0).OrderBy(m => m.Date).ThenBy(m => m.Id).LastOrDefault();
                        // AvgCost divides the total amount of all movements by the stock on hand:
                        // +10 units worth 50 and -4 worth -20 give 30 / 6 = 5. It is null when
                        // nothing is on hand, which also avoids dividing by zero. LastCost is the
                        // unit cost of the latest positive movement, with ties on date broken by
                        // Id, so 12 units for 60 give 5.
                        return (ISetItemPriceSummary)new SetItemPriceSummary
                        {
                            Id = i.Id,
                            ItemNumber = i.ItemNumber,
                            ItemName = i.ItemName,
                            SellingUnitOfMeasure = i.SoldItem.SellingUnitOfMeasure,
                            AvgCost = onHand > 0 ? itemMovements.Sum(m => m.Amount) / (decimal)onHand : (decimal?)null,
                            LastCost = lastIn == null ? (decimal?)null : lastIn.Amount / (decimal)lastIn.Quantity,
                            SellPrice = i.SoldItem.BaseSellingPrice ?? 0m
                        };
                    }).ToList()
                };
            }
            return Container;
        }

        /// <summary>Each changed price becomes its item's base selling price.</summary>
        protected override object SaveContainer(ISetItemPricesListContainer container)
        {
            var service = CreateService<IIntItemService>();
            // Every row in the list is written back, changed or not, each through a fresh read and
            // an UpdateItem of its item.
            foreach (var price in container.ItemPriceList)
            {
                var item = service.GetItemById(price.Id);
                item.SoldItem.BaseSellingPrice = price.SellPrice;
                service.UpdateItem(item);
            }
            var saved = container.ItemPriceList;
            // Clearing Container makes the next GetContainerObject rebuild from stored data.
            Container = null;
            return saved;
        }
    }
}
