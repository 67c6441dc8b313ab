/*
 * Presents one find-transactions result row with separate charge and payment columns, read-only
 * from the wrapped IFindTransactionChargesPayments. Every property passes its value straight
 * through, so the row changes only when the wrapped object does.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    public class UIFindTransactionChargesPaymentsSummary : UIObject<IFindTransactionChargesPayments>
    {
        public UIFindTransactionChargesPaymentsSummary()
        {
        }

        public UIFindTransactionChargesPaymentsSummary(IFindTransactionChargesPayments row) : base(row)
        {
        }

        public string Src => BusinessObject.Src;

        public string IdNumber => BusinessObject.IdNumber;

        public DateTime Date => BusinessObject.Date;

        public string Memo => BusinessObject.Memo;

        public decimal Charge => BusinessObject.Charge;

        public decimal Payment => BusinessObject.Payment;

        public bool IsVoid => BusinessObject.IsVoid;
    }
}
