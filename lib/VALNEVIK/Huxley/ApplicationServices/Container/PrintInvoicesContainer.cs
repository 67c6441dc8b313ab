/*
 * Holds invoice print and email summaries, the chosen document action, two current sales type
 * values and the user property list with a single name and value for update.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintInvoicesContainer : IPrintInvoicesContainer
    {
        public int CurrentSalesTypesDetailed { get; set; }
        /// <summary>
        /// These summary lists start null, so they must be assigned before items are added.
        /// </summary>
        public IList<IPrintInvoicesSummary> PrintInvoicesSummaryList { get; set; }
        public DocumentAction PrintingDocumentAction { get; set; }
        public int CurrentSalesTypes { get; set; }
        public IList<IPrintInvoicesEmailSummary> EmailSummaryForInvoicesList { get; set; }
        public IEnumerable<IUserProperty> CurrentUserPropertyList { get; set; }
        /// <summary>
        /// Flag kept beside one user property name and value; all three default to false or null.
        /// </summary>
        public bool IsUpdateUserProperty { get; set; }
        public string CurrentUserPropertyName { get; set; }
        public string CurrentUserPropertyValue { get; set; }
    }
}
