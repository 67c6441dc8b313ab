/*
 * Parameters for resetting a sale event: the loading action, an optional card id, the sale id, an
 * order or quote, an activity slip transaction, a bank account, the layout, and the last and
 * default payment method ids.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class SaleEventResetParameters : ISaleEventResetParameters
    {
        public SaleEventContainerLoadingAction LoadingAction { get; set; }
        public int? CardId { get; set; }
        public int SaleId { get; set; }
        public ISaleOrder SaleOrder { get; set; }
        public ISaleQuote SaleQuote { get; set; }
        public int ActionId { get; set; }
        public int BankAccountId { get; set; }
        public IActivitySlipTransaction ActivitySlipTransaction { get; set; }
        public LayoutType SessionLayout { get; set; }
        public int LastPaymentMethodId { get; set; }
        public int DefaultPaymentMethodId { get; set; }
    }
}
