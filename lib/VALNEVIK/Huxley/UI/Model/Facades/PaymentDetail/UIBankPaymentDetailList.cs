/*
 * Holds bank payment details as UIBankPaymentDetail facades through UIObjectList. The empty
 * constructor starts with none, and the other passes its items to the base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail
{
    public class UIBankPaymentDetailList : UIObjectList<UIBankPaymentDetail, IBankPaymentDetails>
    {
        public UIBankPaymentDetailList()
        {
        }

        public UIBankPaymentDetailList(IEnumerable<IBankPaymentDetails> items) : base(items)
        {
        }
    }
}
