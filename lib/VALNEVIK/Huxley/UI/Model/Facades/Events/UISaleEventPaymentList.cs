/*
 * Lists invoices wrapped as UISaleEventPayment items rather than UISaleEvent. The second
 * constructor fills the list from the given invoices through its base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleEventPaymentList : UIEntityList<UISaleEventPayment, ISaleEvent>
    {
        public UISaleEventPaymentList()
        {
        }

        public UISaleEventPaymentList(IEnumerable<ISaleEvent> sales) : base(sales)
        {
        }
    }
}
