using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new order is started: blank for the supplier, from a schedule, a quote, a sale or items to buy.</summary>
    public interface IPurchaseOrderResetParameters
    {
        int? CardId { get; set; }
        PurchaseOrderLoadAction PurchaseOrderLoadAction { get; set; }
        int ReferenceId { get; set; }
        object ReferenceObject { get; set; }
        LayoutType SessionLayout { get; set; }
        /// <summary>The items to buy, when the order is made from what a sale needs.</summary>
        IList<IBuildOrBuySummary> ItemSummary { get; set; }
    }
}
