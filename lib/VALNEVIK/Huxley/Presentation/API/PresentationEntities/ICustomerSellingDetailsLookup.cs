using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What a customer's sales take by default: tax codes, sales person, comment, delivery, shipping, price level and printed form.</summary>
    public interface ICustomerSellingDetailsLookup
    {
        bool UseCustomerTaxCode { get; }
        int TaxCodeId { get; }
        int FreightTaxCodeId { get; }
        int? SalesPersonId { get; }
        int? CommentId { get; }
        int? ShippingMethodId { get; }
        int? PriceLevelId { get; }
        DocumentAction InvoiceDelivery { get; }
        string PrintedForm { get; }
    }
}
