/*
 * Lists location summaries loaded on a background worker and sorted by LocationId. Deletion and
 * visibility toggling go through an ILocationService requested from the context. After a
 * successful save, the cached Location set is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;

namespace VALNEVIK.Huxley.UI.Controllers.Locations
{
    public class LocationListController : BaseControllerBusinessObject<IPresentationLocationService, ILocationSummary, UILocationSummary>
    {
        public LocationListController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<ILocationSummary> GetDataObjectList()
        {
            // Sorts by LocationId, whereas LocationController sorts by Identifier.
            return ObjectService.GetLocationList().OrderBy(a => a.LocationId);
        }

        protected override IDeletingService GetDeletingService()
        {
            return LocationService;
        }

        /// <summary>
        /// Flips IsVisible on the full location loaded by id and updates it. A null summary is
        /// ignored.
        /// </summary>
        public void ToggleActiveStatus(UILocationSummary uiLocation)
        {
            if (uiLocation != null)
            {
                var location = LocationService.GetItemById(uiLocation.Id);
                location.IsVisible = !location.IsVisible;
                LocationService.UpdateItem(location);
            }
        }

        /// <summary>
        /// Requests the service from the context on each access, so toggling makes two requests.
        /// </summary>
        private ILocationService LocationService
        {
            get { return Context.CreateService<ILocationService>(false); }
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();

            Context.RefreshCache(SetType.Location);
        }
    }
}
