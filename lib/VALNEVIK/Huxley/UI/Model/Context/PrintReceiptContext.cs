using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the receipt printing screens: the money received that is marked to be
    /// printed, dated in the period asked for. Printing the ticked receipts marks them printed.
    /// </summary>
    public class PrintReceiptContext : ContainerProcessContext<IPrintReceiptContainer>
    {
        private string _formTemplateName;

        public PrintReceiptContext(IUIContext session) : base(session)
        {
            Container = new PrintReceiptContainer();
        }

        public bool IsPrintReceiptContext => true;

        public IPrintReceiptContainer GetPrintReceiptContainer(IReceiptSummaryFilter printFilter, IReceiptSummaryFilter emailFilter)
        {
            _formTemplateName = printFilter.FormTemplateName;
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = new PrintReceiptContainer();
            return new PrintReceiptContainer
            {
                PrintSummaryList = Database.Table<CashReceipt>()
                    .Where(r => r.ReceiptStatus == DocumentAction.Print && r.DateOccurred.Date >= printFilter.FromDate.Date && r.DateOccurred.Date <= printFilter.ToDate.Date)
                    .OrderBy(r => r.DateOccurred)
                    .Select(r => (IPrintReceiptsSummary)new PrintReceiptsSummary
                    {
                        Id = r.Id,
                        ReceiptNumber = r.EventId,
                        Date = r.DateOccurred,
                        Payer = r.CardId != null && names.TryGetValue(r.CardId.Value, out var name) ? name : null,
                        Amount = r.ReceivedAmount
                    }).ToList()
            };
        }

        protected override object SaveContainer(IPrintReceiptContainer container)
        {
            var printed = container.PrintSummaryList.ToList();
            if (container.CurrentDocumentAction == DocumentAction.Print && printed.Any())
            {
                var form = new FormTemplateDefinition { FormTemplateName = _formTemplateName ?? "Receipt" };
                Printer.Print(Database.FilePath, form, printed.Select(s => new FormPrintingParams(s.Id)).ToList());
                foreach (var receipt in Database.Table<CashReceipt>().Where(r => printed.Any(p => p.Id == r.Id)))
                {
                    receipt.ReceiptStatus = DocumentAction.None;
                }
                Database.Save();
            }
            container.PrintSummaryList = new List<IPrintReceiptsSummary>();
            return printed;
        }
    }
}
