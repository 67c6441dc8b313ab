/*
 * Shows one line of a payment statement, mostly read-only from the wrapped IPaymentStatementLine.
 * PaymentProcessStatus is derived from PaymentStatus on each read: Paid gives Processed, Valid
 * gives ProcessedWithWarning, and any other result gives NotProcessed. CustomerName alone can be
 * set; it writes to the line and raises a notice so a bound grid updates.
 */
using System;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist
{
    public class UIPaymentStatementLine : UIObject<IPaymentStatementLine>
    {
        public UIPaymentStatementLine(IPaymentStatementLine line) : base(line)
        {
        }

        public DateTime PaymentAdjustmentDate => BusinessObject.PaymentAdjustmentDate;
        public string InvoiceNumber => BusinessObject.InvoiceNumber;
        public decimal Amount => BusinessObject.Amount;
        public string ProviderType => BusinessObject.ProviderType;
        public string PaymentMethod => BusinessObject.PaymentMethod;
        /// <summary>
        /// CardId and CategoryId are nullable and are passed on as the line holds them, with no
        /// default put in their place.
        /// </summary>
        public int? CardId => BusinessObject.CardId;
        public int? CategoryId => BusinessObject.CategoryId;
        public int RecordId => BusinessObject.RecordId;
        public SaleRegisterType SalesType => BusinessObject.SalesType;
        public PaymentResultType PaymentStatus => BusinessObject.PaymentStatus;

        /// <summary>Invoice and order payments the results step records: settled, or leaving a balance owing; the rest are not recorded.</summary>
        public PaymentProcessStatusType PaymentProcessStatus =>
            PaymentStatus == PaymentResultType.Paid ? PaymentProcessStatusType.Processed
            : PaymentStatus == PaymentResultType.Valid ? PaymentProcessStatusType.ProcessedWithWarning : PaymentProcessStatusType.NotProcessed;

        public string CustomerName
        {
            get { return BusinessObject.CustomerName; }
            set { BusinessObject.CustomerName = value; OnPropertyChanged(nameof(CustomerName)); }
        }
    }
}
