/*
 * Lists the sales dated in a period that are waiting to be printed or e-mailed, prints the ticked
 * ones and clears their delivery flag. GetPrintInvoicesBothContainer records the chosen kind in
 * the session store and keeps the print filter in _printFilter. It returns a separate container
 * holding the lists that ToPrint and ToEmail build, and replaces Container with an empty one.
 * SaveContainer later reads _printFilter for the form name and the kind, so a print save prints
 * nothing until a load has passed a print kind. Sales maps each kind to its table, and Kind maps
 * each row back, so the saved summaries can be matched to their rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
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
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
using VALNEVIK.Huxley.UI.Resources;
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
        /// <summary>The last used form kept for each form kind the advanced filters choose a form for.</summary>
        private static readonly Dictionary<FormSubCategories, CompanyDefaultFormType> LastUsedForms = new Dictionary<FormSubCategories, CompanyDefaultFormType>
        {
            { FormSubCategories.Invoices, CompanyDefaultFormType.LastUsedNonTimeBilledsForm },
            { FormSubCategories.Quotes, CompanyDefaultFormType.LastUsedQuotesForm },
            { FormSubCategories.BackOrders, CompanyDefaultFormType.LastUsedBackOrdersForm },
            { FormSubCategories.Picks, CompanyDefaultFormType.LastUsedPicksForm },
            { FormSubCategories.Packs, CompanyDefaultFormType.LastUsedPacksForm },
            { FormSubCategories.ARInvoices, CompanyDefaultFormType.LastUsedARInvoicesForm },
            { FormSubCategories.ARDirectInvoices, CompanyDefaultFormType.LastUsedARDirectInvoicesForm },
            { FormSubCategories.InvoiceTimeBillingTimesheet, CompanyDefaultFormType.LastUsedInvoiceTimeBillingTimesheetForm },
            { FormSubCategories.TimeBillings, CompanyDefaultFormType.LastUsedTimeBillingForm },
            { FormSubCategories.NonTimeBillings, CompanyDefaultFormType.LastUsedNonTimeBillingsForm },
            { FormSubCategories.Orders, CompanyDefaultFormType.LastUsedOrdersForm }
        };

        /// <summary>
        /// Set only by a load whose print filter names a kind, so it keeps the last such filter
        /// across loads that pass none; while it is null, SaveContainer never prints.
        /// </summary>
        private IInvoiceSummaryFilter _printFilter;

        public PrintInvoicesContext(IUIContext session) : base(session)
        {
            // Starts with every UserPropertyString row, so the advanced filters can show the forms
            // already kept.
            Container = new PrintInvoicesContainer { CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList() };
        }

        /// <summary>
        /// Virtual, so a derived e-mail context can answer true.
        /// </summary>
        public virtual bool IsPrintInvoiceEmailContext => false;

        /// <summary>Once the list was loaded anew (which resets the container), what is printed or e-mailed is saved in a new one.</summary>
        protected override IPrintInvoicesContainer ContainerToProcess()
        {
            // A new container is built only when Container is null; otherwise the one set by the
            // constructor or by the last load is processed.
            return Container ?? (Container = new PrintInvoicesContainer { CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList() });
        }

        /// <summary>Reads the cards and other cached rows again, so addresses changed elsewhere are used.</summary>
        public void ResetCachedObjects()
        {
            RefreshCache();
        }

        /// <summary>
        /// Each list is filled only when its own filter names a kind, and the two filters are read
        /// independently. For example, a print filter with no kind yields an empty print list, and
        /// the reported kind comes from the store.
        /// </summary>
        public IPrintInvoicesContainer GetPrintInvoicesBothContainer(IInvoiceSummaryFilter printFilter, IInvoiceSummaryFilter emailFilter)
        {
            if (printFilter.SalesTypesDetailed != null)
            {
                // The kind is stored as an int so it outlives this context for the rest of the
                // session.
                SessionStore.SetInt(StoreKeys.PrintInvoicesType, (int)printFilter.SalesTypesDetailed.Value);
                _printFilter = printFilter;
            }
            // Falls back to Invoice when no load has stored a kind yet.
            var kind = SessionStore.GetInt(StoreKeys.PrintInvoicesType, (int)SalesTypesDetailed.Invoice);
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = new PrintInvoicesContainer { CurrentSalesTypesDetailed = kind, CurrentUserPropertyList = Database.Table<UserPropertyString>().ToList() };
            return new PrintInvoicesContainer
            {
                CurrentSalesTypesDetailed = kind,
                PrintInvoicesSummaryList = printFilter.SalesTypesDetailed == null ? new List<IPrintInvoicesSummary>() : ToPrint(printFilter).ToList(),
                EmailSummaryForInvoicesList = emailFilter.SalesTypesDetailed == null ? new List<IPrintInvoicesEmailSummary>() : ToEmail(emailFilter).ToList()
            };
        }

        /// <summary>The file is in its grace period for secure invoicing and cannot yet share invoices by e-mail.</summary>
        public bool IsSecureInvoicingNotificationEnabled()
        {
            // Both conditions are needed: once ShareEmail is on, there is no warning even though
            // an end date is still set.
            return InvoiceControls.GracePeriodEndDate != null && !InvoiceControls.ShareEmail;
        }

        /// <summary>The warning shown before e-mailing invoices in the grace period: the days left, links to the account and to help, and send or cancel.</summary>
        public (string ErrMsg, List<BodyItem> BodyItems, List<ModalDialogButton> DialogButton) BuildSecureInvoicingDialogContent(Action redirectToHelpPage, int remainDays)
        {
            // Only the help link carries an action (the caller's redirectToHelpPage); the account
            // link has text alone.
            var bodyItems = new List<BodyItem>
            {
                new BodyItem
                {
                    Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_1,
                    Links = new List<LinkItem>
                    {
                        new LinkItem { LinkText = Languages.SecureInvoicingMessageBox_MyAccountLinkText },
                        new LinkItem { LinkText = Languages.SecureInvoicingMessageBox_HelpLinkText, LinkAction = redirectToHelpPage }
                    }
                }
            };
            // The caller tells the choices apart by result: Send answers Ignore and is the default
            // button, Cancel answers Cancel and is the cancel button.
            var buttons = new List<ModalDialogButton>
            {
                new ModalDialogButton { Text = Languages.SecureInvoicingMessageBox_SendEmailButtonText, DialogResult = DialogResult.Ignore, IsDefaultButton = true },
                new ModalDialogButton { Text = Languages.SecureInvoicingMessageBox_CancelButtonText, DialogResult = DialogResult.Cancel, IsCancelButton = true }
            };
            // remainDays is passed as the title format's first argument.
            return (string.Format(Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Title, remainDays), bodyItems, buttons);
        }

        /// <summary>
        /// Picks the table for a kind and reports, through source, the PrintSource its summaries
        /// carry. Order kinds read SaleOrder and quote kinds read SaleQuote; every other kind reads
        /// SaleEvent, split by whether the sale has a card.
        /// </summary>
        private IEnumerable<Sale> Sales(SalesTypesDetailed kind, out PrintSource source)
        {
            switch (kind)
            {
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.OrderLabel:
                case SalesTypesDetailed.InvoiceOrderPackingSlip:
                case SalesTypesDetailed.ProductOrder:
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
                    // Cash sales are told apart as sale events with no CardId.
                    return Database.Table<SaleEvent>().Where(s => s.CardId == null);
                default:
                    source = PrintSource.Invoice;
                    // Invoice and every kind not named above, such as ServiceInvoice or its
                    // labels, fall here: sale events that have a card.
                    return Database.Table<SaleEvent>().Where(s => s.CardId != null);
            }
        }

        /// <summary>
        /// Answers TaxInvoice for every sale event, which is the Type that ToEmail gives invoice
        /// summaries; SaveContainer compares the two to find the e-mailed rows.
        /// </summary>
        private static PrintSource Kind(Sale sale)
        {
            return sale is SaleOrder ? PrintSource.Order : sale is SaleQuote ? PrintSource.Quote : PrintSource.TaxInvoice;
        }

        private IEnumerable<IPrintInvoicesSummary> ToPrint(IInvoiceSummaryFilter filter)
        {
            // All card names are read once into a dictionary, so each row's name is a lookup
            // rather than a query.
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // Callers only come here when the filter's kind is set, so Value is safe to read.
            var sales = Sales(filter.SalesTypesDetailed.Value, out var source);
            // Dates are compared by their date part on both ends, inclusive. For example, a sale
            // at 09:00 on the From day is kept even when FromDate carries 15:00.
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

        /// <summary>The layout of the sales each e-mail kind sends, on that kind's form.</summary>
        private static readonly Dictionary<SalesTypesDetailed, LayoutType> EmailLayouts = new Dictionary<SalesTypesDetailed, LayoutType>
        {
            { SalesTypesDetailed.ServiceInvoice, LayoutType.Service }, { SalesTypesDetailed.TimeBillingInvoice, LayoutType.TimeBilling },
            { SalesTypesDetailed.ProductInvoice, LayoutType.Item }, { SalesTypesDetailed.ProductOrder, LayoutType.Item },
        };

        /// <summary>The sales of the kind (of its layout, where it names one) to be e-mailed, dated in the period, with their customer's card addresses.</summary>
        private IEnumerable<IPrintInvoicesEmailSummary> ToEmail(IInvoiceSummaryFilter filter)
        {
            var sales = Sales(filter.SalesTypesDetailed.Value, out var source);
            // Kinds absent from EmailLayouts take any layout. For example, ServiceInvoice keeps
            // only Service-layout sales, while Invoice keeps all of them.
            var layout = EmailLayouts.TryGetValue(filter.SalesTypesDetailed.Value, out var named) ? named : (LayoutType?)null;
            // Requires a card, so cash sales never reach the e-mail list. The rows are filtered,
            // sorted by date and then number, and materialised before the per-sale card lookups
            // below run.
            foreach (var sale in sales.Where(s => s.InvoiceDelivery == DocumentAction.Email && s.CardId != null && (layout == null || s.LayoutType == layout) && s.DateOccurred.Date >= filter.FromDate.Date && s.DateOccurred.Date <= filter.ToDate.Date).OrderBy(s => s.DateOccurred).ThenBy(s => s.InvoiceNumber).ToList())
            {
                // A sale whose card row is missing stops the enumeration with an exception.
                var card = Database.Table<Card>().First(c => c.Id == sale.CardId);
                // Addresses are keyed by location 1 to 5; a missing key or a null address gives no
                // e-mail.
                Func<int, string> email = location => card.Addresses.TryGetValue(location, out var address) ? address?.Email : null;
                yield return new PrintInvoicesEmailSummary
                {
                    Id = sale.Id,
                    CardId = card.Id,
                    Uid = sale.Uid,
                    Type = source == PrintSource.Invoice ? PrintSource.TaxInvoice : source,
                    InvoiceNumber = sale.InvoiceNumber,
                    Date = sale.DateOccurred,
                    CustomerName = card.Name,
                    Amount = sale.TotalAmount,
                    InvoiceStatus = sale.BalanceDue != 0 ? "Open" : "Closed",
                    EmailAddress1 = email(1),
                    EmailAddress2 = email(2),
                    EmailAddress3 = email(3),
                    EmailAddress4 = email(4),
                    EmailAddress5 = email(5)
                };
            }
        }

        protected override object SaveContainer(IPrintInvoicesContainer container)
        {
            // The chosen form is written only when the screen flagged it and supplied both a name
            // and a value.
            if (container.IsUpdateUserProperty && container.CurrentUserPropertyName != null && container.CurrentUserPropertyValue != null)
            {
                // The form chosen is kept as the user's for its form kind, and as that kind's last used form.
                var properties = Database.Table<UserPropertyString>();
                // Properties are matched by name alone.
                var property = properties.FirstOrDefault(p => p.Name == container.CurrentUserPropertyName);
                if (property == null)
                {
                    // The new row takes the next free id, and UserId 0 when there is no current
                    // user.
                    property = new UserPropertyString { Id = Database.NextId<UserPropertyString>(), Name = container.CurrentUserPropertyName, UserId = CurrentUser?.Id ?? 0 };
                    properties.Add(property);
                }
                property.Value = container.CurrentUserPropertyValue;
                // The flag is cleared so that a later save does not write the property again.
                container.IsUpdateUserProperty = false;
                Database.Save();
                // Only names that parse as a FormSubCategories listed in LastUsedForms update a
                // company last-used form. For example, the name Quotes sets LastUsedQuotesForm.
                if (Enum.TryParse(container.CurrentUserPropertyName, out FormSubCategories formKind) && LastUsedForms.TryGetValue(formKind, out var lastUsed))
                {
                    CreateService<ICompanyDefaultFormContainerService>().SetStoredLastUsedFormsValue(lastUsed, container.CurrentUserPropertyValue);
                }
            }
            // An e-mail save returns here, so it never prints.
            if (container.PrintingDocumentAction == DocumentAction.Email && container.EmailSummaryForInvoicesList != null)
            {
                // The list is copied before the container's list is nulled, so the caller still
                // gets what was sent.
                var sent = container.EmailSummaryForInvoicesList.ToList();
                container.EmailSummaryForInvoicesList = null;
                // Id alone could match a row of another table, so the Type recorded by ToEmail
                // must also agree with the row's Kind.
                foreach (var sale in Database.Table<SaleEvent>().Cast<Sale>().Concat(Database.Table<SaleOrder>()).Concat(Database.Table<SaleQuote>()).Where(s => sent.Any(e => e.Id == s.Id && e.Type == Kind(s))))
                {
                    // None takes the sale off the e-mail list at the next load.
                    sale.InvoiceDelivery = DocumentAction.None;
                }
                Database.Save();
                return sent;
            }
            // A null list counts as nothing ticked.
            var printed = container.PrintInvoicesSummaryList?.ToList() ?? new List<IPrintInvoicesSummary>();
            container.PrintInvoicesSummaryList = null;
            // Nothing prints unless the action is Print, something is ticked and a load has set
            // _printFilter; in each of those cases the list is returned unchanged.
            if (container.PrintingDocumentAction != DocumentAction.Print || !printed.Any() || _printFilter == null)
            {
                return printed;
            }
            // The form falls back to Invoice when the filter names none.
            var form = new FormTemplateDefinition { FormTemplateName = _printFilter.FormTemplateName ?? "Invoice" };
            // Each ticked summary's id becomes one print parameter for the form.
            Printer.Print(Database.FilePath, form, printed.Select(p => new FormPrintingParams(p.Id)).ToList());
            var kind = _printFilter.SalesTypesDetailed.Value;
            // Only these four kinds are marked printed. Any other kind, such as OrderLabel or
            // ServiceInvoice, prints without changing InvoiceDelivery and is listed again next
            // time.
            if (kind == SalesTypesDetailed.Invoice || kind == SalesTypesDetailed.Order || kind == SalesTypesDetailed.Quote || kind == SalesTypesDetailed.CashSale)
            {
                // The rows come from the same table Sales picks for the kind and are matched by
                // Id.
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
