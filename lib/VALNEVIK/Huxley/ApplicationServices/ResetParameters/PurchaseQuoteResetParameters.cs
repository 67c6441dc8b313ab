/*
 * Parameters for resetting a purchase quote: an optional card id, an action id and whether to load
 * recurring.
 */
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class PurchaseQuoteResetParameters : IPurchaseQuoteResetParameters
    {
        public int? CardId { get; set; }
        public int ActionId { get; set; }
        public bool LoadRecurring { get; set; }
    }
}
