using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The selling terms kept on a customer card.</summary>
    public interface ICustomerSellingDetails : IDomainObject
    {
        DocumentAction InvoiceDelivery { get; set; }
        InvoiceLayoutType InvoiceLayout { get; set; }
        int? TaxCodeId { get; set; }
        int? FreightTaxCodeId { get; set; }
        decimal CreditLimit { get; set; }
        bool IsOnHold { get; set; }
        int? PriceLevelId { get; set; }
        bool UseCustomerTaxCode { get; set; }
        ICreditTerms CreditTerms { get; set; }
        string Memo { get; set; }
        int? IncomeAccountId { get; set; }
        /// <summary>The form the customer's sales are printed on.</summary>
        string PrintedForm { get; set; }
    }
}
