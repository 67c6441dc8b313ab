/*
 * Holds payment method entities as UIPaymentMethod wrappers; all of its behaviour comes from
 * UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPaymentMethodList : UIEntityList<UIPaymentMethod, IPaymentMethod>
    {
        public UIPaymentMethodList()
        {
        }

        public UIPaymentMethodList(IEnumerable<IPaymentMethod> items) : base(items)
        {
        }
    }
}
