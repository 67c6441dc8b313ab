/*
 * Presents a location summary read-only. LocationID reads the summary's LocationId, LocationName
 * reads its Name, and Id stays the numeric key. Values come from the wrapped object on each read
 * and raise no notices.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Locations
{
    public class UILocationSummary : UIObject<ILocationSummary>
    {
        public UILocationSummary()
        {
        }

        public UILocationSummary(ILocationSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string LocationID => BusinessObject.LocationId;
        public string LocationName => BusinessObject.Name;
        public bool IsActive => BusinessObject.IsActive;
    }
}
