/*
 * Previews the journal transactions that a build-item event would post, for display in the recap
 * view. GetJournalTransactions hands the current event's business object to a build-item event
 * service that is created on first use and then reused. Lines with no location get one only for
 * the duration of the preview.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class BuildItemRecapController :
        RecapTransactionsHelperController
            <IIntBuildItemEventService, IBuildItemEvent, UIEntityList<UIBuildItem, IBuildItemEvent>, UIBuildItem>
    {
        private IIntBuildItemEventService _buildItemEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            if (CurrentEvent != null)
            {
                // Only the lines without a location are collected, so just these are reset
                // afterwards and no location the user chose is touched.
                IList<Huxley.API.Entities.Lines.IBuildItemEventLine> setbackLocations = CurrentEvent.BusinessObject.Lines.Where(x => !x.LocationId.HasValue).ToList();
                setbackLocations.ForEach(x => x.LocationId = 1);
                var journals = BuildItemEventService.PreviewEvent(CurrentEvent.BusinessObject);
                // Restores the unset locations so the preview leaves the event being edited as it
                // was.
                setbackLocations.ForEach(x => x.LocationId = null);
                return journals;
            }
            return null;
        }

        private IIntBuildItemEventService BuildItemEventService
        {
            get
            {
                if (_buildItemEventService == null)
                {
                    _buildItemEventService = Context.CreateService<IIntBuildItemEventService>();
                }
                return _buildItemEventService;
            }
        }
    }
}
