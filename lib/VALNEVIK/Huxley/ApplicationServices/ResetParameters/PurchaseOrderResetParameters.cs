/*
 * Parameters for resetting a purchase order. They carry the same card, load action, reference and
 * layout as those for a purchase event, plus a list of build or buy item summaries.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class PurchaseOrderResetParameters : IPurchaseOrderResetParameters
    {
        public int? CardId { get; set; }
        public PurchaseOrderLoadAction PurchaseOrderLoadAction { get; set; }
        public int ReferenceId { get; set; }
        public object ReferenceObject { get; set; }
        public LayoutType SessionLayout { get; set; }
        public IList<IBuildOrBuySummary> ItemSummary { get; set; }
    }
}
