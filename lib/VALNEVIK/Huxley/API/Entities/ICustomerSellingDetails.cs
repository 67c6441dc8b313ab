using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The selling terms kept on a customer card.</summary>
    public interface ICustomerSellingDetails
    {
        DocumentAction InvoiceDelivery { get; set; }
    }
}
