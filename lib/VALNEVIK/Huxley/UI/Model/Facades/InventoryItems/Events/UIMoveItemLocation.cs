using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>An item's stock at one location on the move items screen.</summary>
    public class UIMoveItemLocation : UIObject<IMoveItemLocation>
    {
        public UIMoveItemLocation()
        {
        }

        public UIMoveItemLocation(IMoveItemLocation location) : base(location)
        {
        }

        public string LocationId => BusinessObject.LocationId;

        public int LocationRecordId => BusinessObject.LocationRecordId;

        public string LocationName => BusinessObject.LocationName;

        public decimal LocationQuantityInDB => BusinessObject.LocationQuantityInDB;

        public decimal? LocationQuantity
        {
            get { return BusinessObject.LocationQuantity; }
            set { BusinessObject.LocationQuantity = value; OnPropertyChanged(nameof(LocationQuantity)); }
        }

        /// <summary>A quantity below nil cannot be moved to unless the company allows negative stock.</summary>
        public bool IsInvalid => LocationQuantity < 0 && !(Context?.CompanyPreferences?.AllowNegativeInventory ?? false);
    }
}
