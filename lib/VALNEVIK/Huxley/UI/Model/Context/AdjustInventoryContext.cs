using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the adjust inventory screen: loads new, stored and reversing adjustments with
    /// the stock on hand and average cost of the items, and saves the adjustment the screen puts in
    /// the container.
    /// </summary>
    public class AdjustInventoryContext : ContainerProcessContext<IAdjustInventoryContainer>
    {
        public AdjustInventoryContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public AdjustInventoryContext(IUIContext session) : base(session)
        {
        }

        private IIntInventoryAdjustmentEventService Adjustments => CreateService<IIntInventoryAdjustmentEventService>();

        /// <summary>A new adjustment, with the stock figures of the given items, or of all inventoried items when none are given.</summary>
        public IAdjustInventoryContainer GetCompositeObjectNewContainer(IEnumerable<int> itemIds)
        {
            Container = CreateContainer(Adjustments.GetNewItem(), itemIds);
            return Container;
        }

        public IAdjustInventoryContainer GetAdjustInventoryContainerObjectById(int adjustmentId)
        {
            var adjustment = Adjustments.GetItemById(adjustmentId);
            Container = adjustment == null ? null : CreateContainer(adjustment, null);
            return Container;
        }

        /// <summary>A new adjustment undoing the stored one; null when it is not stored.</summary>
        public IAdjustInventoryContainer GetReversalContainerObjectById(int adjustmentId)
        {
            var adjustment = Adjustments.GetItemById(adjustmentId);
            Container = adjustment == null ? null : CreateContainer(Adjustments.GetReversal(adjustment), null);
            return Container;
        }

        private AdjustInventoryContainer CreateContainer(IInventoryAdjustmentEvent adjustment, IEnumerable<int> itemIds)
        {
            var ids = itemIds?.ToList();
            var movements = Database.Table<ItemMovement>().Where(m => ids == null || ids.Contains(m.ItemId)).GroupBy(m => m.ItemId).ToList();
            var category = adjustment.CategoryId.HasValue ? Database.Table<Category>().FirstOrDefault(c => c.Id == adjustment.CategoryId.Value) : null;
            return new AdjustInventoryContainer
            {
                InventoryAdjustmentEvent = adjustment,
                NextEventId = Adjustments.GetNextEventId(),
                IsFinancialEditable = Adjustments.IsFinanciallyEditable(adjustment),
                Category = category == null ? null : Database.Copy(category),
                OnHandQuantityDictionary = movements.ToDictionary(g => g.Key, g => g.Sum(m => m.Quantity)),
                CurrentValueDictionary = movements.ToDictionary(g => g.Key, g =>
                {
                    var onHand = g.Sum(m => m.Quantity);
                    return onHand > 0 ? g.Sum(m => m.Amount) / (decimal)onHand : 0m;
                })
            };
        }

        protected override object SaveContainer(IAdjustInventoryContainer container)
        {
            var adjustment = container.InventoryAdjustmentEvent;
            var saved = adjustment.IsNew ? Adjustments.InsertItem(adjustment) : Adjustments.UpdateItem(adjustment);
            container.InventoryAdjustmentEvent = saved;
            return saved;
        }
    }
}
