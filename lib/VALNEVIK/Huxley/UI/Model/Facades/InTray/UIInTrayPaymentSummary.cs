/*
 * Read-only in-tray row for a payment event projection. It renames the projection's fields for
 * display: Number is the event id and Payee is the payee name. Nothing can be written back through
 * it.
 */
using System;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public class UIInTrayPaymentSummary : UIObject<IPaymentEventProjection>
    {
        public UIInTrayPaymentSummary()
        {
        }

        public UIInTrayPaymentSummary(IPaymentEventProjection payment) : base(payment)
        {
        }

        public DateTime Date => BusinessObject.DateOccurred;

        public string Number => BusinessObject.EventId;

        public string Payee => BusinessObject.PayeeName;

        public string Memo => BusinessObject.Memo;

        public decimal Amount => BusinessObject.Amount;

        public bool HasDocument => BusinessObject.HasDocument;
    }
}
