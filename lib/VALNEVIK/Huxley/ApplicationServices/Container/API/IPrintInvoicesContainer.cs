using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The sales listed to print, the kind last printed and, on saving, what is done with the ones ticked.</summary>
    public interface IPrintInvoicesContainer : IObjectContainer
    {
        int CurrentSalesTypesDetailed { get; }
        IList<IPrintInvoicesSummary> PrintInvoicesSummaryList { get; set; }
        DocumentAction PrintingDocumentAction { get; set; }
        int CurrentSalesTypes { get; }
        IList<IPrintInvoicesEmailSummary> EmailSummaryForInvoicesList { get; set; }
        IEnumerable<IUserProperty> CurrentUserPropertyList { get; }
        bool IsUpdateUserProperty { get; set; }
        string CurrentUserPropertyName { get; set; }
        string CurrentUserPropertyValue { get; set; }
    }
}
