/*
 * Backs the pricing-shortcut dialog. It saves and reads the whole shortcut settings object under
 * StoreKeys.ItemPricingShortcut in the session store, the same entry SetItemPricesListController
 * reads when it applies prices. It also supplies pairs of int value and display text for the
 * rounding and cost-basis pickers.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Attribute;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class SetItemPricesShortcutController : BaseController
    {
        public void SaveParameterSetting(UIItemPricingShortcut Parameter)
        {
            // Replaces the whole stored object, unlike
            // SetItemPricesListController.SaveSetItemPriceSetting, which changes only the basis.
            Context.SessionStore.SetObject(StoreKeys.ItemPricingShortcut, Parameter);
        }

        public UIItemPricingShortcut RetriveParameterSetting()
        {
            // A new UIItemPricingShortcut is passed as the fallback for when nothing has been
            // saved.
            var Parameter = (UIItemPricingShortcut)Context.SessionStore.GetObject(StoreKeys.ItemPricingShortcut, new UIItemPricingShortcut());

            return Parameter;
        }

        public IEnumerable<KeyValuePair<int, string>> GetPricingRoundMethodList()
        {
            var theList = new List<KeyValuePair<int, string>>();
            theList.Add(new KeyValuePair<int, string>((int)PricingRoundMethod.RoundDown, "Down"));
            theList.Add(new KeyValuePair<int, string>((int)PricingRoundMethod.RoundToNearest, "To Nearest"));
            theList.Add(new KeyValuePair<int, string>((int)PricingRoundMethod.RoundUp, "Up"));
            return theList;
        }

        public IEnumerable<KeyValuePair<int, string>> GetPricingBasisForCalcList()
        {
            var theList = new List<KeyValuePair<int, string>>();
            theList.Add(new KeyValuePair<int, string>((int)PricingBasisForCalc.AverageCost, "Average Cost"));
            theList.Add(new KeyValuePair<int, string>((int)PricingBasisForCalc.LastCost, "Last Cost"));
            return theList;
        }

    }
}
