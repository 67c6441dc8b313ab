/*
 * Edits a single location. It lists all locations sorted by Identifier, fills new records with a
 * default name, active and sellable flags, and an optional location id string from the parameters.
 * It also toggles visibility and refreshes the location cache after a successful save.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Locations
{
    public class LocationController : BaseControllerRootEntity<ILocationService, ILocation, UILocationList, UILocation>
    {
        protected override IEnumerable<ILocation> GetDataObjectList()
        {
            return ObjectService.GetAllItems().OrderBy(location => location.Identifier);
        }

        protected override void OnAfterDataRecordCreated(UILocation dataRecord)
        {
            dataRecord.LocationName = Languages.LocationDetail_DefaultLocationName;
            dataRecord.IsInactive = false;
            dataRecord.CannotSell = false;

            if (EntInfo.Parameters != null)
            {
                // Only a string first parameter is used, as the LocationID. Any other type keeps
                // the defaults.
                if (EntInfo.Parameters.Count() > 0)
                {
                    if (EntInfo.Parameters[0] is string)
                    {
                        // the IdentificationString when the record is a new one
                        var locationId = EntInfo.Parameters[0].ToString();
                        dataRecord.LocationID = locationId;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the location by id, inverts IsVisible and saves it. A null argument does
        /// nothing.
        /// </summary>
        public void ToggleActiveStatus(UILocation uiLocation)
        {
            if (uiLocation != null)
            {
                var location = ObjectService.GetItemById(uiLocation.Id);
                location.IsVisible = !location.IsVisible;
                ObjectService.UpdateItem(location);
            }
        }

        /// <summary>
        /// Runs after the base success handling so the cached Location set reflects the saved
        /// change.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();

            Context.RefreshCache(SetType.Location);
        }
    }
}
