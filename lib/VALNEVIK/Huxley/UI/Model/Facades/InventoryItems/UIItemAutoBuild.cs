using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemAutoBuild : UIObject<IItemAutoBuild>
    {
        public UIItemAutoBuild()
        {
        }

        public UIItemAutoBuild(IItemAutoBuild autoBuild) : base(autoBuild)
        {
        }

        public double QuantityBuilt
        {
            get { return BusinessObject.QuantityBuilt; }
            set { BusinessObject.QuantityBuilt = value; OnPropertyChanged(nameof(QuantityBuilt)); }
        }
    }
}
