/*
 * Holds purchase print and email summaries, separate purchase types for printing and for emailing,
 * the current document action, the user property list and a string map for property updates.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintPurchasesContainer : IPrintPurchasesContainer
    {
        public PurchaseType CurrentPrintPurchaseType { get; set; }
        public PurchaseType CurrentEmailPurchaseType { get; set; }
        /// <summary>
        /// Both summary lists start empty rather than null.
        /// </summary>
        public IList<IPrintPurchasesSummary> PrintSummaryForPurchaseOrders { get; set; } = new List<IPrintPurchasesSummary>();
        public IList<IPrintPurchasesEmailSummary> EmailSummaryForPurchaseOrders { get; set; } = new List<IPrintPurchasesEmailSummary>();
        public DocumentAction CurrentDocumentAction { get; set; }
        public IEnumerable<IUserProperty> CurrentUserPropertyList { get; set; }
        public bool IsUpdateUserProperty { get; set; }
        /// <summary>
        /// String-to-string map that starts null, unlike the summary lists above.
        /// </summary>
        public Dictionary<string, string> UserPropertyUpdateList { get; set; }
    }
}
