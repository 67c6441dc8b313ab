using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>A row of the auto-build list: an item that can be built and how many to build.</summary>
    public class UIAutoBuildItemSummary : UIObject<IAutoBuildItemSummary>
    {
        public UIAutoBuildItemSummary()
        {
        }

        public UIAutoBuildItemSummary(IAutoBuildItemSummary summary) : base(summary)
        {
        }

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public double OnHand => BusinessObject.OnHand;

        public double QuantityToBeBuilt
        {
            get { return BusinessObject.QuantityToBeBuilt; }
            set { BusinessObject.QuantityToBeBuilt = value; OnPropertyChanged(nameof(QuantityToBeBuilt)); }
        }

        /// <summary>Whether the row still shows the quantity it was loaded with.</summary>
        public bool FirstLoaded { get; set; } = true;
    }
}
