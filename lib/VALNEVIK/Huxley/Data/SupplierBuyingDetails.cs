/*
 * A supplier's buying defaults: purchase and remittance delivery actions, layout and printed form,
 * tax and freight tax codes, memo, credit limit, expense account, and comment and shipping method
 * ids. CreditTerms starts as a new object, and TaxablePaymentsReporting is nullable, so it can
 * stay unset.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class SupplierBuyingDetails : ISupplierBuyingDetails
    {
        public DocumentAction PurchaseDelivery { get; set; }
        public PurchaseLayoutType PurchaseLayout { get; set; }
        public string PrintedForm { get; set; }
        public int? TaxCodeId { get; set; }
        public int? FreightTaxCodeId { get; set; }
        public string Memo { get; set; }
        public bool UseSupplierTaxCode { get; set; }
        public decimal CreditLimit { get; set; }
        public int? ExpenseAccountId { get; set; }
        public bool? TaxablePaymentsReporting { get; set; }
        public DocumentAction RemittanceStatus { get; set; }
        public int? PurchaseCommentId { get; set; }
        public int? ShippingMethodId { get; set; }
        public ICreditTerms CreditTerms { get; set; } = new CreditTerms();
    }
}
