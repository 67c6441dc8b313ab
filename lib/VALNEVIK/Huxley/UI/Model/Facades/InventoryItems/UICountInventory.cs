using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>A row of the count inventory list; the difference is what an adjustment must bring in or take out.</summary>
    public class UICountInventory : UIObject<ICountInventorySummary>
    {
        public UICountInventory()
        {
        }

        public UICountInventory(ICountInventorySummary summary) : base(summary)
        {
        }

        public int ItemId => BusinessObject.ItemId;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public double OnHand => BusinessObject.OnHand;

        public int? InventoriedAccountId => BusinessObject.InventoriedAccountId;

        public int LocationId
        {
            get { return BusinessObject.LocationId; }
            set { BusinessObject.LocationId = value; OnPropertyChanged(nameof(LocationId)); }
        }

        public double? Counted
        {
            get { return BusinessObject.Counted; }
            set { BusinessObject.Counted = value; OnPropertyChanged(nameof(Counted)); OnPropertyChanged(nameof(Difference)); }
        }

        /// <summary>The counted quantity less the quantity on hand; none counted means no difference.</summary>
        public double Difference => BusinessObject.Counted.HasValue ? BusinessObject.Counted.Value - BusinessObject.OnHand : 0;

        /// <summary>The account the difference is adjusted against; 0 for none chosen.</summary>
        public int InventoryAdjustmentAccountId
        {
            get { return BusinessObject.InventoryAdjustmentAccountId ?? 0; }
            set { BusinessObject.InventoryAdjustmentAccountId = value == 0 ? (int?)null : value; OnPropertyChanged(nameof(InventoryAdjustmentAccountId)); }
        }
    }
}
