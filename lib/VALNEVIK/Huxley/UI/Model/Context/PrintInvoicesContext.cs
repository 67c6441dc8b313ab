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
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the sales printing screen: the invoices, orders or quotes dated in the
    /// period that are still to be printed (or, for labels and packing slips, their sales).
    /// Printing the ticked documents marks them printed; labels and packing slips leave them as they are.
    /// </summary>
    public class PrintInvoicesContext : ContainerProcessContext<IPrintInvoicesContainer>, IPrintInvoicesContext
    {
        private IInvoiceSummaryFilter _printFilter;

        public PrintInvoicesContext(IUIContext session) : base(session)
        {
            Container = new PrintInvoicesContainer();
        }

        public bool IsPrintInvoiceEmailContext => false;

        public IPrintInvoicesContainer GetPrintInvoicesBothContainer(IInvoiceSummaryFilter printFilter, IInvoiceSummaryFilter emailFilter)
        {
            if (printFilter.SalesTypesDetailed != null)
            {
                SessionStore.SetInt(StoreKeys.PrintInvoicesType, (int)printFilter.SalesTypesDetailed.Value);
                _printFilter = printFilter;
            }
            var kind = SessionStore.GetInt(StoreKeys.PrintInvoicesType, (int)SalesTypesDetailed.Invoice);
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = new PrintInvoicesContainer { CurrentSalesTypesDetailed = kind };
            return new PrintInvoicesContainer
            {
                CurrentSalesTypesDetailed = kind,
                PrintInvoicesSummaryList = printFilter.SalesTypesDetailed == null ? new List<IPrintInvoicesSummary>() : ToPrint(printFilter).ToList()
            };
        }

        private IEnumerable<Sale> Sales(SalesTypesDetailed kind, out PrintSource source)
        {
            switch (kind)
            {
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.OrderLabel:
                case SalesTypesDetailed.InvoiceOrderPackingSlip:
                    source = PrintSource.Order;
                    return Database.Table<SaleOrder>();
                case SalesTypesDetailed.Quote:
                case SalesTypesDetailed.QuoteLabel:
                    source = PrintSource.Quote;
                    return Database.Table<SaleQuote>();
                case SalesTypesDetailed.CashSale:
                case SalesTypesDetailed.CashSaleLabel:
                case SalesTypesDetailed.CashSalePackingSlip:
                    source = PrintSource.Invoice;
                    return Database.Table<SaleEvent>().Where(s => s.CardId == null);
                default:
                    source = PrintSource.Invoice;
                    return Database.Table<SaleEvent>().Where(s => s.CardId != null);
            }
        }

        private IEnumerable<IPrintInvoicesSummary> ToPrint(IInvoiceSummaryFilter filter)
        {
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            var sales = Sales(filter.SalesTypesDetailed.Value, out var source);
            return sales.Where(s => s.InvoiceDelivery == DocumentAction.Print && s.DateOccurred.Date >= filter.FromDate.Date && s.DateOccurred.Date <= filter.ToDate.Date)
                .OrderBy(s => s.DateOccurred).ThenBy(s => s.InvoiceNumber)
                .Select(s => new PrintInvoicesSummary
                {
                    Id = s.Id,
                    Type = source,
                    InvoiceNumber = s.InvoiceNumber,
                    Date = s.DateOccurred,
                    CustomerName = s.CardId != null && names.TryGetValue(s.CardId.Value, out var name) ? name : null,
                    Amount = s.TotalAmount
                });
        }

        protected override object SaveContainer(IPrintInvoicesContainer container)
        {
            var printed = container.PrintInvoicesSummaryList?.ToList() ?? new List<IPrintInvoicesSummary>();
            container.PrintInvoicesSummaryList = null;
            if (container.PrintingDocumentAction != DocumentAction.Print || !printed.Any() || _printFilter == null)
            {
                return printed;
            }
            var form = new FormTemplateDefinition { FormTemplateName = _printFilter.FormTemplateName ?? "Invoice" };
            Printer.Print(Database.FilePath, form, printed.Select(p => new FormPrintingParams(p.Id)).ToList());
            var kind = _printFilter.SalesTypesDetailed.Value;
            if (kind == SalesTypesDetailed.Invoice || kind == SalesTypesDetailed.Order || kind == SalesTypesDetailed.Quote || kind == SalesTypesDetailed.CashSale)
            {
                foreach (var sale in Sales(kind, out _).Where(s => printed.Any(p => p.Id == s.Id)))
                {
                    sale.InvoiceDelivery = DocumentAction.None;
                }
                Database.Save();
            }
            return printed;
        }
    }
}
