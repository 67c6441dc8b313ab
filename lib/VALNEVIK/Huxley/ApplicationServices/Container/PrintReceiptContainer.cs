/*
 * Holds the current document action and receipt print and email summary lists.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintReceiptContainer : IPrintReceiptContainer
    {
        public DocumentAction CurrentDocumentAction { get; set; }
        /// <summary>
        /// Both lists start empty, so adding needs no null check.
        /// </summary>
        public IList<IPrintReceiptsSummary> PrintSummaryList { get; set; } = new List<IPrintReceiptsSummary>();
        public IList<IPrintReceiptsEmailSummary> EmailSummaryList { get; set; } = new List<IPrintReceiptsEmailSummary>();
    }
}
