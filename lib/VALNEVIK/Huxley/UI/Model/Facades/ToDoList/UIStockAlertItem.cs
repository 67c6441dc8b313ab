using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>An item short of its alert level on the to-do list, ticked to be ordered or built.</summary>
    public class UIStockAlertItem : UIObject<IStockAlertList>
    {
        private bool _checked;

        public UIStockAlertItem()
        {
        }

        public UIStockAlertItem(IStockAlertList row) : base(row)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public double OnHand => BusinessObject.OnHand;

        public double MinimumLevel => BusinessObject.MinimumLevel;

        /// <summary>What it takes to bring the item back up to its alert level.</summary>
        public double ToOrder => MinimumLevel - OnHand;

        public bool IsOrder => BusinessObject.IsOrder;

        public bool IsBuild => BusinessObject.IsBuild;
    }
}
