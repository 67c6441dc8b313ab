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
    /// The session of the print purchases screens. Purchases marked to print are listed by the kind asked for (open
    /// orders: every one still to be billed, those still to be delivered or those behind their due
    /// date; or bills still owed, orders, quotes); saving keeps the forms chosen as the user's and
    /// prints the ticked purchases on the chosen form, the copies asked for of each, marking them no
    /// longer to be printed. The kind last asked for is kept for the session.
    /// </summary>
    public class PrintPurchasesContext : ContainerProcessContext<IPrintPurchasesContainer>
    {
        private IPurchaseSummaryFilter _printFilter;

        public PrintPurchasesContext(IUIContext session) : base(session)
        {
            Container = NewContainer();
        }

        /// <summary>This screen prints; the e-mail screen sends its orders itself.</summary>
        public virtual bool IsEmailContext => false;

        public virtual IPrintPurchasesContainer GetPrintPurchasesContainer(IPurchaseSummaryFilter printFilter, IPurchaseSummaryFilter emailFilter)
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

        /// <summary>Reads the user's kept forms and the kind last asked for again.</summary>
        public void ResetCachedObjects()
        {
            Container = NewContainer();
        }

        /// <summary>Once the list was loaded anew (which resets the container), what is printed or e-mailed is saved in a new one.</summary>
        protected override IPrintPurchasesContainer ContainerToProcess()
        {
            return Container ?? (Container = NewContainer());
        }

        private PrintPurchasesContainer NewContainer()
        {
            return new PrintPurchasesContainer
            {
                CurrentPrintPurchaseType = (PurchaseType)SessionStore.GetInt(StoreKeys.PrintPurchasesType, (int)PurchaseType.OrderToBeBilled),
                CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList()
            };
        }

        private IEnumerable<IPrintPurchasesSummary> Orders(PurchaseType type)
        {
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            string name;
            return Purchases(type).Where(p => p.DocumentAction == DocumentAction.Print).OrderBy(p => p.PurchaseNumber).Select(p => new PrintPurchasesSummary
            {
                Id = p.Id,
                PurchaseNumber = p.PurchaseNumber,
                SupplierName = p.CardId != null && names.TryGetValue(p.CardId.Value, out name) ? name : null,
                Date = p.DateOccurred,
                DueDate = p.DueDate,
                Amount = p.TotalAmount
            });
        }

        /// <summary>The purchases of the kind asked for.</summary>
        private IEnumerable<Purchase> Purchases(PurchaseType type)
        {
            var today = DateTime.Today;
            IEnumerable<Purchase> purchases;
            switch (type)
            {
                case PurchaseType.Bill:
                    purchases = Database.Table<PurchaseEvent>().Where(b => b.BalanceDue != 0);
                    break;
                case PurchaseType.Item:
                    purchases = Database.Table<PurchaseQuote>();
                    break;
                case PurchaseType.OrderBehind:
                    purchases = Database.Table<PurchaseOrder>().Where(o => o.DueDate.Date < today);
                    break;
                case PurchaseType.OrderToBeDelivered:
                    purchases = Database.Table<PurchaseOrder>().Where(o => o.DueDate.Date >= today);
                    break;
                default:
                    purchases = Database.Table<PurchaseOrder>();
                    break;
            }
            return purchases;
        }

        protected override object SaveContainer(IPrintPurchasesContainer container)
        {
            if (container.IsUpdateUserProperty && container.UserPropertyUpdateList != null)
            {
                var properties = Database.Table<UserPropertyString>();
                foreach (var change in container.UserPropertyUpdateList)
                {
                    var property = properties.FirstOrDefault(p => p.Name == change.Key);
                    if (property == null)
                    {
                        property = new UserPropertyString { Id = Database.NextId<UserPropertyString>(), Name = change.Key, UserId = CurrentUser?.Id ?? 0 };
                        properties.Add(property);
                    }
                    property.Value = change.Value;
                }
                Database.Save();
            }
            var printed = container.PrintSummaryForPurchaseOrders.ToList();
            if (printed.Any())
            {
                var form = new FormTemplateDefinition { FormTemplateName = _printFilter?.FormTemplateName ?? "Purchase order" };
                Printer.Print(Database.FilePath, form, printed.Select(o => new FormPrintingParams(o.Id) { NoOfCopies = _printFilter?.NoOfCopies ?? 1 }).ToList());
                container.PrintSummaryForPurchaseOrders.Clear();
                // The purchases printed are no longer to be printed.
                foreach (var purchase in Purchases(_printFilter?.PurchaseType ?? container.CurrentPrintPurchaseType).Where(p => printed.Any(o => o.Id == p.Id)))
                {
                    purchase.DocumentAction = DocumentAction.None;
                }
                Database.Save();
            }
            return printed;
        }
    }
}
