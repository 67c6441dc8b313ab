/*
 * Holds a customer's selling defaults: invoice delivery and layout, tax codes, credit limit and
 * hold flag, income account, price level, credit terms and related ids.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomerSellingDetails : ICustomerSellingDetails, ICustomerSellingDetailsLookup
    {
        public DocumentAction InvoiceDelivery { get; set; }
        public InvoiceLayoutType InvoiceLayout { get; set; }
        public int? TaxCodeId { get; set; }
        public int? FreightTaxCodeId { get; set; }
        public decimal CreditLimit { get; set; }
        public bool IsOnHold { get; set; }
        public string Memo { get; set; }
        public int? IncomeAccountId { get; set; }
        public int? PriceLevelId { get; set; }
        public bool UseCustomerTaxCode { get; set; }
        /// <summary>
        /// Each instance gets its own CreditTerms, which starts with the 30-day default.
        /// </summary>
        public ICreditTerms CreditTerms { get; set; } = new CreditTerms();
        public int? SalesPersonId { get; set; }
        public int? CommentId { get; set; }
        public int? ShippingMethodId { get; set; }
        public string PrintedForm { get; set; }
        /// <summary>
        /// The lookup view cannot return null, so a missing tax code reads as 0: a TaxCodeId of
        /// null gives 0, and 7 gives 7. The freight code below works the same way.
        /// </summary>
        int ICustomerSellingDetailsLookup.TaxCodeId => TaxCodeId ?? 0;
        int ICustomerSellingDetailsLookup.FreightTaxCodeId => FreightTaxCodeId ?? 0;
    }
}
