/*
 * Buying defaults kept on a supplier: purchase delivery and layout, printed form, tax and freight
 * tax codes, credit limit and terms, memo, expense account, remittance status, comment and
 * shipping method.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The buying terms kept on a supplier card.</summary>
    public interface ISupplierBuyingDetails : IDomainObject
    {
        DocumentAction PurchaseDelivery { get; set; }
        PurchaseLayoutType PurchaseLayout { get; set; }
        string PrintedForm { get; set; }
        int? TaxCodeId { get; set; }
        int? FreightTaxCodeId { get; set; }
        /// <summary>
        /// Sits beside TaxCodeId; each can be set on its own.
        /// </summary>
        bool UseSupplierTaxCode { get; set; }
        decimal CreditLimit { get; set; }
        ICreditTerms CreditTerms { get; set; }
        string Memo { get; set; }
        int? ExpenseAccountId { get; set; }
        /// <summary>
        /// Nullable bool with three states, unlike the plain bool on ICashPaymentEvent.
        /// </summary>
        bool? TaxablePaymentsReporting { get; set; }
        DocumentAction RemittanceStatus { get; set; }
        int? PurchaseCommentId { get; set; }
        int? ShippingMethodId { get; set; }
    }
}
