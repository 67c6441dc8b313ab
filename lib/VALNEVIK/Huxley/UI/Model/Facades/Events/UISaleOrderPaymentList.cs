/*
 * Lists sale orders wrapped as UISaleOrderPayment items rather than UISaleOrder. The second
 * constructor fills the list from the given orders through its base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleOrderPaymentList : UIEntityList<UISaleOrderPayment, ISaleOrder>
    {
        public UISaleOrderPaymentList()
        {
        }

        public UISaleOrderPaymentList(IEnumerable<ISaleOrder> sales) : base(sales)
        {
        }
    }
}
