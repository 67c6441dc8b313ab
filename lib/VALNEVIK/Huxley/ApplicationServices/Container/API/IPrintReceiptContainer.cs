using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The receipts listed to print or e-mail and, on saving, what is done with the ones ticked.</summary>
    public interface IPrintReceiptContainer : IObjectContainer
    {
        DocumentAction CurrentDocumentAction { get; set; }
        IList<IPrintReceiptsSummary> PrintSummaryList { get; set; }
        IList<IPrintReceiptsEmailSummary> EmailSummaryList { get; set; }
    }
}
