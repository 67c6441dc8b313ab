/*
 * Supplies the stock-location rows of one item, dropping any whose quantity is exactly zero, and
 * loads them on a background worker. The rows come from the item context's container object, so
 * the controller's context has to be an ItemContext; if it is not, or no parent item id is set,
 * the list is empty. SetParentController has to run before the data loads, because
 * GetDataObjectList reads the stored parent entity's id.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Entities;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    /// <summary>
    /// This controller shows the item's location summaries that have a non-zero quantity
    /// </summary>
    public class ItemLocationSummaryController : BaseControllerObjects<IPresentationInventoryService, IItemLocationSummary, UIItemLocationSummary>
    {
        private EntityInfo _parentController;
        private IIntInventoryPoolService _poolService;

        public ItemLocationSummaryController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public EntityInfo ParentController
        {
            get{ return _parentController; }
        }

        protected override IEnumerable<IItemLocationSummary> GetDataObjectList()
        {
            IEnumerable<IItemLocationSummary> locationList = null;
            
            if (_parentController.Id != null)
            {
                var ItemContext = this.Context as ItemContext;
                if (ItemContext != null)
                    locationList = ItemContext.GetContainerObject().ItemLocationSummary;
            }

            if (locationList == null)
                return Enumerable.Empty<IItemLocationSummary>();

            return locationList.Where(x => x.Quantity != 0d);
        }

        protected override void OnAfterInitializedController()
        {
            _poolService = Context.CreateService<IIntInventoryPoolService>();
        }

        public void SetParentController(EntityInfo eInfo)
        {
            // Stores a new EntityInfo built from the given one's type, id and mode rather than
            // keeping the caller's instance.
            _parentController = new EntityInfo(eInfo.EntityType, eInfo.Id, eInfo.Mode);
        }

    }
}
