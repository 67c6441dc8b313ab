/*
 * Loads, on a background worker, the items that the current item can copy its data from, and keeps
 * the last loaded list so the number of copy-from candidates can be read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Presenters.InventoryItems;
using VALNEVIK.Huxley.API.ComponentServices.API;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class ItemCopyFromSummaryController : BaseControllerObjects<IPresentationInventoryService, IItemCopyFromSummary, UIItemCopyFromSummary>
    {
        private IEnumerable<IItemCopyFromSummary> _copyFromItems = Enumerable.Empty<IItemCopyFromSummary>();
        
        public ItemCopyFromSummaryController()
        {
            LoadDataOnBackgroundWorker = true;
        }
        
        public int ActiveItemCount
        {
            // Counts the list from the most recent load, so it is 0 until GetDataObjectList has
            // run.
            get { return _copyFromItems.Count(); }
        }

        protected override IEnumerable<IItemCopyFromSummary> GetDataObjectList()
        {
            // A missing entity id is sent to the service as 0.
            var itemId = EntInfo.Id == null ? 0 : (int)EntInfo.Id;
            _copyFromItems = ObjectService.GetItemToCopyFromList(itemId);

            return _copyFromItems;
        }
    }
}
