/*
 * Parameters for resetting a sale order. Unlike those for a sale event, the sale id and action id
 * here are nullable, and a quote can be carried.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class SaleOrderResetParameters : ISaleOrderResetParameters
    {
        public int? CardId { get; set; }
        public int? SaleId { get; set; }
        public ISaleQuote SaleQuote { get; set; }
        public int? ActionId { get; set; }
        public LayoutType SessionLayout { get; set; }
        public int LastPaymentMethodId { get; set; }
        public int DefaultPaymentMethodId { get; set; }
    }
}
