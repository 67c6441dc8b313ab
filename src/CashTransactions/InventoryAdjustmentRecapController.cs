/*
 * Previews the journal transactions of an inventory adjustment event for the recap view. It passes
 * the current event's business object to an adjustment event service that is created on first use
 * and then kept in a field.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class InventoryAdjustmentRecapController : RecapTransactionsHelperController<IIntInventoryAdjustmentEventService, IInventoryAdjustmentEvent, UIEntityList<UIInventoryAdjustmentEvent, IInventoryAdjustmentEvent>, UIInventoryAdjustmentEvent>
    {
        private IIntInventoryAdjustmentEventService _eventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // With no current event there is nothing to preview, so null is returned rather than
            // an empty sequence.
            if (CurrentEvent != null)
                return EventService.PreviewEvent(CurrentEvent.BusinessObject);
            return null;
        }

        private IIntInventoryAdjustmentEventService EventService
        {
            get
            {
                if (_eventService == null)
                {
                    _eventService = Context.CreateService<IIntInventoryAdjustmentEventService>();
                }
                return _eventService;
            }
        }
    }
}
