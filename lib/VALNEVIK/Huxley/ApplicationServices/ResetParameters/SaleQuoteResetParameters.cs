/*
 * Parameters for resetting a sale quote: an optional card id, whether to load recurring, an action
 * id and the layout.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class SaleQuoteResetParameters : ISaleQuoteResetParameters
    {
        public int? CardId { get; set; }
        public bool LoadRecurring { get; set; }
        public int ActionId { get; set; }
        public LayoutType SessionLayout { get; set; }
    }
}
