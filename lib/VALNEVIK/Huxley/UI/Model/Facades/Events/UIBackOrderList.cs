using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item short for a sale, with the choice of back ordering, building or buying it.</summary>
    public class UIBackOrderList : UIObject<IBackOrderListSummary>
    {
        public UIBackOrderList()
        {
        }

        public UIBackOrderList(IBackOrderListSummary summary) : base(summary)
        {
        }

        public string ItemName => BusinessObject.ItemName;

        public decimal Quantity => BusinessObject.Quantity;

        public BackOrderListAction Action
        {
            get => BusinessObject.Action;
            set { BusinessObject.Action = value; OnPropertyChanged(nameof(Action)); }
        }
    }
}
