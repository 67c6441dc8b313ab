using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new invoice is started: blank, from a schedule, or from the order or quote it converts.</summary>
    public interface ISaleEventResetParameters
    {
        SaleEventContainerLoadingAction LoadingAction { get; set; }
        int? CardId { get; set; }
        int SaleId { get; set; }
        ISaleOrder SaleOrder { get; set; }
        ISaleQuote SaleQuote { get; set; }
        int ActionId { get; set; }
        int BankAccountId { get; set; }
        IActivitySlipTransaction ActivitySlipTransaction { get; set; }
        LayoutType SessionLayout { get; set; }
        int LastPaymentMethodId { get; set; }
        int DefaultPaymentMethodId { get; set; }
    }
}
