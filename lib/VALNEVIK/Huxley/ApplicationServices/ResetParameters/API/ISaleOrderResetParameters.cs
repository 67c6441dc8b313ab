using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new order is started: blank, from a schedule, or from the quote it converts.</summary>
    public interface ISaleOrderResetParameters
    {
        int? CardId { get; set; }
        int? SaleId { get; set; }
        ISaleQuote SaleQuote { get; set; }
        int? ActionId { get; set; }
        LayoutType SessionLayout { get; set; }
        int LastPaymentMethodId { get; set; }
        int DefaultPaymentMethodId { get; set; }
    }
}
