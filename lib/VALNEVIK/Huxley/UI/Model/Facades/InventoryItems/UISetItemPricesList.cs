using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>A row of the set item prices list: the item's costs and its price as edited.</summary>
    public class UISetItemPricesList : UIObject<ISetItemPriceSummary>
    {
        private bool _selected;
        private decimal _currentPrice;

        public UISetItemPricesList()
        {
        }

        public UISetItemPricesList(ISetItemPriceSummary summary) : base(summary)
        {
            _currentPrice = summary.SellPrice;
        }

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public string SellingUnitOfMeasure => BusinessObject.SellingUnitOfMeasure;

        public decimal? AvgCost => BusinessObject.AvgCost;

        public decimal? LastCost => BusinessObject.LastCost;

        /// <summary>Whether the row is picked for the shortcut when it applies to selected items.</summary>
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; OnPropertyChanged(nameof(Selected)); }
        }

        public decimal CurrentPrice
        {
            get { return _currentPrice; }
            set { _currentPrice = value; OnPropertyChanged(nameof(CurrentPrice)); }
        }
    }
}
