using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>An item's line on a build; its amount is the units at the unit cost.</summary>
    public class UIBuildItemLine : UIObject<IBuildItemEventLine>
    {
        public UIBuildItemLine()
        {
        }

        public UIBuildItemLine(IBuildItemEventLine line) : base(line)
        {
        }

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

        public UIItemLookup ItemLookup { get; private set; }

        /// <summary>The item's stock on hand when the line was filled.</summary>
        public double OnHand { get; private set; }

        /// <summary>The component units an auto-build takes for this line.</summary>
        public IAutoBuildItemComponent AutoBuildItemComponent { get; set; }

        /// <summary>Shows the line's item with its stock on hand; a line without a unit cost takes the item's average cost.</summary>
        public void SetupItemLookup(IBuildItemLineContainer lineContainer)
        {
            ItemLookup = lineContainer.Item == null ? null : BuildUIObject<IItemLookup, UIItemLookup>(lineContainer.Item);
            OnHand = lineContainer.OnHand;
            if (BusinessObject.UnitCost == 0 && BusinessObject.Amount == 0)
            {
                BusinessObject.UnitCost = lineContainer.AverageCost;
                BusinessObject.Amount = BusinessObject.UnitCount * lineContainer.AverageCost;
            }
            OnPropertyChanged(nameof(ItemLookup), true);
        }
    }
}
