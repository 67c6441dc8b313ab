/*
 * Shows one item on the move items screen: the item's on-hand total and its quantity at each
 * location. The location facades are built lazily, and any context set on the summary is passed on
 * to them. OutOfBalance is the on-hand total minus the location quantities, unless a value has
 * been set explicitly.
 */
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>An item's row on the move items screen, with its stock at each location.</summary>
    public class UIMoveItemSummary : UIObject<IMoveItemSummary>
    {
        private BindingList<UIMoveItemLocation> _locationList;
        private decimal? _outOfBalance;

        public UIMoveItemSummary()
        {
        }

        public UIMoveItemSummary(IMoveItemSummary summary) : base(summary)
        {
        }

        /// <summary>
        /// Reading LocationList here builds the location facades if needed, so each of them
        /// receives the context.
        /// </summary>
        public override void SetContext(IUIContext context)
        {
            base.SetContext(context);
            foreach (var location in LocationList)
            {
                location.SetContext(context);
            }
        }

        public int ItemId => BusinessObject.ItemId;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public decimal OnHand => BusinessObject.OnHand;

        /// <summary>
        /// The list is built once from BusinessObject.Locations and cached. Later changes to the
        /// projection's locations do not show in it.
        /// </summary>
        public BindingList<UIMoveItemLocation> LocationList => _locationList ?? (_locationList = new BindingList<UIMoveItemLocation>(BusinessObject.Locations.Select(l => new UIMoveItemLocation(l)).ToList()));

        /// <summary>The stock on hand not placed at any location: nil when the locations add up.</summary>
        public decimal? OutOfBalance
        {
            // A set value takes precedence; null falls back to the computed value. Example: 10 on
            // hand with locations holding 4 and 3 gives 3, and holdings that add up to 10 give 0.
            get { return _outOfBalance ?? OnHand - LocationList.Sum(l => l.LocationQuantity); }
            set { _outOfBalance = value; OnPropertyChanged(nameof(OutOfBalance)); }
        }
    }
}
