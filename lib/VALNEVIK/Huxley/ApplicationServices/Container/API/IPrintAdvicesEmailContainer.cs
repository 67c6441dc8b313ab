using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The remittance advices listed to print and to e-mail and, on saving, the ones done and how.</summary>
    public interface IPrintAdvicesEmailContainer : IObjectContainer
    {
        IList<IPrintAdvicesSummary> PrintAdvicesSummary { get; set; }
        IList<IPrintAdvicesEmailSummary> PrintAdvicesEmail { get; set; }
        PrintAdvicesEmailPaymentTypeFilter PrintAdvicesEmailPaymentTypeFilter { get; set; }
        DocumentAction PrintingDocumentAction { get; set; }
    }
}
