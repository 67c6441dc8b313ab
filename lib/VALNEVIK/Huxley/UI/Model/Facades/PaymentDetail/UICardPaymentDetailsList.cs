/*
 * Holds card payment details as UICardPaymentDetails facades through UIObjectList. The empty
 * constructor starts with none, and the other passes its items to the base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail
{
    public class UICardPaymentDetailsList : UIObjectList<UICardPaymentDetails, ICardPaymentDetails>
    {
        public UICardPaymentDetailsList()
        {
        }

        public UICardPaymentDetailsList(IEnumerable<ICardPaymentDetails> items) : base(items)
        {
        }
    }
}
