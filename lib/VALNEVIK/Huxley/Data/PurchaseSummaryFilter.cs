/*
 * Filter for purchase summaries: an optional purchase type, a form template name, and a copy count
 * that defaults to one.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchaseSummaryFilter : IPurchaseSummaryFilter
    {
        public PurchaseType? PurchaseType { get; set; }
        public string FormTemplateName { get; set; }
        public int NoOfCopies { get; set; } = 1;
    }
}
