/*
 * One imported payment: its date, invoice number, amount, provider and method, the matched
 * customer card and category, a record id, the sale register type and the payment result.
 */
using System;
using VALNEVIK.Huxley.API.Enums.MPS.ImportAssist;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.API.Entities.MPS.ImportAssist
{
    /// <summary>One payment of a statement, with the invoice or order its number matched.</summary>
    public interface IPaymentStatementLine
    {
        DateTime PaymentAdjustmentDate { get; set; }
        string InvoiceNumber { get; set; }
        decimal Amount { get; set; }
        string ProviderType { get; set; }
        string PaymentMethod { get; set; }
        /// <summary>
        /// Card and category ids are nullable, unlike RecordId.
        /// </summary>
        int? CardId { get; set; }
        string CustomerName { get; set; }
        int? CategoryId { get; set; }
        int RecordId { get; set; }
        SaleRegisterType SalesType { get; set; }
        PaymentResultType PaymentStatus { get; set; }
    }
}
