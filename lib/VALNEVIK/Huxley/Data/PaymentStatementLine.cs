/*
 * One line of a payment statement: its date, invoice number, amount, provider type and method
 * text, matched card and category, record id, sales type and payment status.
 */
using System;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PaymentStatementLine : IPaymentStatementLine
    {
        public DateTime PaymentAdjustmentDate { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal Amount { get; set; }
        public string ProviderType { get; set; }
        public string PaymentMethod { get; set; }
        /// <summary>
        /// Card and category are nullable, so a line may not yet be matched to either.
        /// </summary>
        public int? CardId { get; set; }
        public string CustomerName { get; set; }
        public int? CategoryId { get; set; }
        public int RecordId { get; set; }
        public SaleRegisterType SalesType { get; set; }
        public PaymentResultType PaymentStatus { get; set; }
    }
}
