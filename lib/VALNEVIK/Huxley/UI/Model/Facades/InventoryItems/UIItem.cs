using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItem : UIEntity<IItem>
    {
        public UIItem()
        {
        }

        public UIItem(IItem item) : base(item)
        {
        }

        public string ItemNumber
        {
            get { return BusinessObject.ItemNumber; }
            set { BusinessObject.ItemNumber = value; OnPropertyChanged(nameof(ItemNumber)); }
        }

        public string ItemName
        {
            get { return BusinessObject.ItemName; }
            set { BusinessObject.ItemName = value; OnPropertyChanged(nameof(ItemName)); }
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set { BusinessObject.Description = value; OnPropertyChanged(nameof(Description)); }
        }

        public bool IsInactive
        {
            get { return BusinessObject.IsInactive; }
            set { BusinessObject.IsInactive = value; OnPropertyChanged(nameof(IsInactive)); }
        }

        public bool IsSold
        {
            get { return BusinessObject.IsSold; }
            set { BusinessObject.IsSold = value; OnPropertyChanged(nameof(IsSold)); }
        }

        public bool IsBought
        {
            get { return BusinessObject.IsBought; }
            set { BusinessObject.IsBought = value; OnPropertyChanged(nameof(IsBought)); }
        }

        public bool IsInventory
        {
            get { return BusinessObject.IsInventory; }
            set { BusinessObject.IsInventory = value; OnPropertyChanged(nameof(IsInventory)); }
        }
    }
}
