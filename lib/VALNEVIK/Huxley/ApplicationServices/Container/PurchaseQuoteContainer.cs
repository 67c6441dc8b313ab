/*
 * Holds the supplier and its currency, a multi-location flag, next event ids, the purchase quote
 * with its template and reset parameters, template edit mode and an action id.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PurchaseQuoteContainer : IPurchaseQuoteContainer
    {
        public ISupplier SelectedSupplier { get; set; }
        public ICurrency SupplierAssingedCurrency { get; set; }
        /// <summary>
        /// Nullable, so null is kept distinct from false.
        /// </summary>
        public bool? IsMultiLocationExists { get; set; }
        public string NextEventId { get; set; }
        public string NextMiscEventId { get; set; }
        public IPurchaseQuote PurchaseQuote { get; set; }
        public IPurchaseQuoteTemplate TemplateSource { get; set; }
        public IPurchaseQuoteResetParameters ResetParameters { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public int ActionId { get; set; }
    }
}
