/*
 * Gathers the state for printing or emailing purchase documents. Read-only purchase types cover
 * the current print and email modes, and each mode has its own settable summary list. It also
 * holds the chosen document action and the user properties. IsUpdateUserProperty sits beside
 * UserPropertyUpdateList, a settable dictionary of string keys and values.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IPrintPurchasesContainer : IObjectContainer
    {
        PurchaseType CurrentPrintPurchaseType { get; }
        PurchaseType CurrentEmailPurchaseType { get; }
        IList<IPrintPurchasesSummary> PrintSummaryForPurchaseOrders { get; set; }
        IList<IPrintPurchasesEmailSummary> EmailSummaryForPurchaseOrders { get; set; }
        DocumentAction CurrentDocumentAction { get; set; }
        IEnumerable<IUserProperty> CurrentUserPropertyList { get; }
        bool IsUpdateUserProperty { get; set; }
        Dictionary<string, string> UserPropertyUpdateList { get; set; }
    }
}
