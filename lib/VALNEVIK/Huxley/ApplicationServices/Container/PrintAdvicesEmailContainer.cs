/*
 * Holds advice print summaries and email summaries, a payment type filter and the document action
 * chosen for printing or emailing.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintAdvicesEmailContainer : IPrintAdvicesEmailContainer
    {
        /// <summary>
        /// Both lists start empty, so callers can add to them without creating a list first.
        /// </summary>
        public IList<IPrintAdvicesSummary> PrintAdvicesSummary { get; set; } = new List<IPrintAdvicesSummary>();
        public IList<IPrintAdvicesEmailSummary> PrintAdvicesEmail { get; set; } = new List<IPrintAdvicesEmailSummary>();
        public PrintAdvicesEmailPaymentTypeFilter PrintAdvicesEmailPaymentTypeFilter { get; set; }
        public DocumentAction PrintingDocumentAction { get; set; }
    }
}
