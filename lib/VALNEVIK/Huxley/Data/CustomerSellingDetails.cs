using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class CustomerSellingDetails : ICustomerSellingDetails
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
        public ICreditTerms CreditTerms { get; set; } = new CreditTerms();
    }
}
