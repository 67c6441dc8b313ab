/*
 * Binds a location entity for editing. Every setter writes through to the wrapped ILocation and
 * then notifies its own property name, so the entity always holds what the view shows.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Locations
{
    public class UILocation : UIEntity<ILocation>
    {
        public UILocation()
        {
        }

        public UILocation(ILocation location) : base(location)
        {
        }

        public string LocationID
        {
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(LocationID)); }
        }

        public string LocationName
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(LocationName)); }
        }

        public bool IsInactive
        {
            // Inverts the entity's visibility: IsVisible true reads as IsInactive false, and
            // setting IsInactive to true stores IsVisible false.
            get { return !BusinessObject.IsVisible; }
            set { BusinessObject.IsVisible = !value; OnPropertyChanged(nameof(IsInactive)); }
        }

        public bool CannotSell
        {
            get { return BusinessObject.CannotSell; }
            set { BusinessObject.CannotSell = value; OnPropertyChanged(nameof(CannotSell)); }
        }
    }
}
