using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item's line on an inventory adjustment; its amount is the units at the unit cost.</summary>
    public class UIInventoryAdjustmentEventLine : UIObject<IInventoryAdjustmentEventLine>
    {
        public UIInventoryAdjustmentEventLine()
        {
        }

        public UIInventoryAdjustmentEventLine(IInventoryAdjustmentEventLine line) : base(line)
        {
        }

        public UIInventoryAdjustmentEvent ParentEvent { get; private set; }

        public UIItemLookup Item { get; private set; }

        /// <summary>The item's quantity on hand when the line was filled.</summary>
        public decimal OnHand { get; private set; }

        public int ItemId
        {
            get { return BusinessObject.ItemId; }
            set { BusinessObject.ItemId = value; OnPropertyChanged(nameof(ItemId)); }
        }

        public decimal UnitCount
        {
            get { return BusinessObject.UnitCount; }
            set
            {
                BusinessObject.UnitCount = value;
                BusinessObject.Amount = value * BusinessObject.UnitCost;
                OnPropertyChanged(nameof(UnitCount));
                OnPropertyChanged(nameof(Amount), true);
            }
        }

        public decimal UnitCost
        {
            get { return BusinessObject.UnitCost; }
            set
            {
                BusinessObject.UnitCost = value;
                BusinessObject.Amount = BusinessObject.UnitCount * value;
                OnPropertyChanged(nameof(UnitCost));
                OnPropertyChanged(nameof(Amount), true);
            }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        /// <summary>The account the line's amount is posted against, the item's asset account on the other side.</summary>
        public int AccountId
        {
            get { return BusinessObject.AccountId; }
            set { BusinessObject.AccountId = value; OnPropertyChanged(nameof(AccountId)); }
        }

        /// <summary>The location whose stock the line moves; 0 for the primary location.</summary>
        public int LocationId
        {
            get { return BusinessObject.LocationId; }
            set { BusinessObject.LocationId = value; OnPropertyChanged(nameof(LocationId)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public void InjectParentUIEvent(UIInventoryAdjustmentEvent parentEvent)
        {
            ParentEvent = parentEvent;
        }

        /// <summary>Shows the line's item with its stock on hand; a line without a unit cost takes the item's average cost.</summary>
        public void InjectUIItemLookup(UIItemLookup item, decimal onHand, decimal averageCost)
        {
            Item = item;
            OnHand = onHand;
            if (BusinessObject.UnitCost == 0)
            {
                BusinessObject.UnitCost = averageCost;
                if (BusinessObject.Amount == 0)
                {
                    BusinessObject.Amount = BusinessObject.UnitCount * averageCost;
                }
            }
            OnPropertyChanged(nameof(Item), true);
        }
    }
}
