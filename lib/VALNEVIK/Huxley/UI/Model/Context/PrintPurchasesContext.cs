using System;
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
    /// The session of the print purchase orders screen. Open purchase orders are listed by the kind
    /// asked for (every order still to be billed, those still to be delivered, or those behind
    /// their due date); saving prints the ticked ones on the chosen form, the copies asked for of
    /// each. The kind last asked for is kept for the session.
    /// </summary>
    public class PrintPurchasesContext : ContainerProcessContext<IPrintPurchasesContainer>
    {
        private IPurchaseSummaryFilter _printFilter;

        public PrintPurchasesContext(IUIContext session) : base(session)
        {
            Container = NewContainer();
        }

        /// <summary>This screen prints; the e-mail screen sends its orders itself.</summary>
        public bool IsEmailContext => false;

        public IPrintPurchasesContainer GetPrintPurchasesContainer(IPurchaseSummaryFilter printFilter, IPurchaseSummaryFilter emailFilter)
        {
            if (printFilter.PurchaseType != null)
            {
                SessionStore.SetInt(StoreKeys.PrintPurchasesType, (int)printFilter.PurchaseType.Value);
            }
            _printFilter = printFilter;
            Container = NewContainer();
            return new PrintPurchasesContainer
            {
                CurrentPrintPurchaseType = Container.CurrentPrintPurchaseType,
                PrintSummaryForPurchaseOrders = printFilter.PurchaseType == null ? new List<IPrintPurchasesSummary>() : Orders(printFilter.PurchaseType.Value).ToList()
            };
        }

        private PrintPurchasesContainer NewContainer()
        {
            return new PrintPurchasesContainer { CurrentPrintPurchaseType = (PurchaseType)SessionStore.GetInt(StoreKeys.PrintPurchasesType, (int)PurchaseType.OrderToBeBilled) };
        }

        private IEnumerable<IPrintPurchasesSummary> Orders(PurchaseType type)
        {
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            var today = DateTime.Today;
            string name;
            return Database.Table<PurchaseOrder>()
                .Where(o => type == PurchaseType.OrderToBeBilled || (type == PurchaseType.OrderBehind ? o.DueDate.Date < today : o.DueDate.Date >= today))
                .OrderBy(o => o.PurchaseNumber)
                .Select(o => new PrintPurchasesSummary
                {
                    Id = o.Id,
                    PurchaseNumber = o.PurchaseNumber,
                    SupplierName = o.CardId != null && names.TryGetValue(o.CardId.Value, out name) ? name : null,
                    Date = o.DateOccurred,
                    DueDate = o.DueDate,
                    Amount = o.TotalAmount
                });
        }

        protected override object SaveContainer(IPrintPurchasesContainer container)
        {
            var printed = container.PrintSummaryForPurchaseOrders.ToList();
            if (printed.Any())
            {
                var form = new FormTemplateDefinition { FormTemplateName = _printFilter?.FormTemplateName ?? "Purchase order" };
                Printer.Print(Database.FilePath, form, printed.Select(o => new FormPrintingParams(o.Id) { NoOfCopies = _printFilter?.NoOfCopies ?? 1 }).ToList());
                container.PrintSummaryForPurchaseOrders.Clear();
            }
            return printed;
        }
    }
}
