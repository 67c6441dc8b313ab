using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The sale and purchase jobs that a screen reaches through its controller and a second screen:
    /// the sales register converts the quote or order chosen into an order or invoice, the purchases register
    /// into an order, bill or items received; the sales and purchases
    /// registers settle the customer credit or supplier debit chosen; an invoice back orders the items it sells beyond
    /// what is on hand, and opens its payment schedule where the controller says one is available;
    /// a customer's slips become a time billing invoice; e-mail screens send the rows ticked.
    /// </summary>
    internal static class SalesPurchasesJobs
    {
        /// <summary>Each conversion the sale screens load: the kind of sale converted, the screen, its form type and load action.</summary>
        private static readonly (string SaleType, UIViewType View, EnterSalesFormType Form, SaleRegisterLoadAction Action)[] Conversions =
        {
            ("Quote", UIViewType.SaleOrderView, EnterSalesFormType.SaleOrder, SaleRegisterLoadAction.ConvertQuoteToOrder),
            ("Quote", UIViewType.SaleInvoiceView, EnterSalesFormType.SaleInvoice, SaleRegisterLoadAction.ConvertQuoteToInvoice),
            ("Order", UIViewType.SaleInvoiceView, EnterSalesFormType.SaleInvoice, SaleRegisterLoadAction.ConvertOrderToInvoice),
        };

        /// <summary>Each conversion the purchase screens load from the purchases register: the kind of purchase converted, the button, the screen, its form type and load action.</summary>
        private static readonly (string PurchaseType, string Text, UIViewType View, EnterPurchasesFormType Form, PurchaseRegisterLoadAction Action)[] PurchaseConversions =
        {
            ("Quote", "Convert to Order", UIViewType.PurchaseOrder, EnterPurchasesFormType.Order, PurchaseRegisterLoadAction.ChangeQuoteToOrder),
            ("Quote", "Convert to Bill", UIViewType.PurchaseBillView, EnterPurchasesFormType.Bill, PurchaseRegisterLoadAction.ChangeQuoteToBill),
            ("Order", "Receive Items", UIViewType.PurchaseReceiveItemsView, EnterPurchasesFormType.ReceiveItem, PurchaseRegisterLoadAction.ReceiveOrderItems),
            ("Order", "Convert to Bill", UIViewType.PurchaseBillView, EnterPurchasesFormType.Bill, PurchaseRegisterLoadAction.ChangeOrderToBill),
        };

        /// <summary>Each settlement a register offers for the credit chosen (a sale or bill of negative amount): the register, the kind of row, the button and the screen that settles it.</summary>
        private static readonly (Type Register, string Kind, string Text, UIViewType View)[] Settlements =
        {
            (typeof(SalesRegisterController), "Invoice", "Apply to Sale", UIViewType.ApplySaleReturn),
            (typeof(SalesRegisterController), "Invoice", "Pay Refund", UIViewType.RefundToCustomer),
            (typeof(UI.Controllers.Purchases.PurchaseBillController), "Bill", "Apply to Purchase", UIViewType.ApplyPurchaseReturn),
            (typeof(UI.Controllers.Purchases.PurchaseBillController), "Bill", "Receive Refund", UIViewType.RefundFromSupplier),
        };

        public static void AddButtons(GenericView view, Action<string, Action> add, Action<Action> perform, IMessageBoxAlert alert)
        {
            if (view.Controller is SalesRegisterController register)
            {
                // The register lists the sales of this month, as the filter its search fields show starts.
                register.InvokeUIRefresh();
                add("Convert to Order", () => Convert(view, register, UIViewType.SaleOrderView));
                add("Convert to Invoice", () => Convert(view, register, UIViewType.SaleInvoiceView));
            }
            if (view.Controller is UI.Controllers.Purchases.PurchaseBillController purchases)
            {
                foreach (var text in PurchaseConversions.Select(c => c.Text).Distinct())
                {
                    add(text, () => Convert(view, purchases, text, alert));
                }
            }
            foreach (var settlement in Settlements.Where(s => s.Register == view.Controller.GetType()))
            {
                // The credit chosen is settled: applied to the card's sales or bills, or refunded.
                add(settlement.Text, () => Settle(view, settlement.Kind, settlement.View));
            }
            if (view.Controller is UI.Controllers.TimeBilling.TimeBillingInvoice.InvoiceSummaryListController slips)
            {
                add("Prepare Invoice", () => PrepareInvoice(view, slips));
            }
            var sendLocal = view.Controller.GetType().GetMethod("SendEmailsOld", new[] { typeof(NotificationHelper) }) ?? view.Controller.GetType().GetMethod("SendEmails", new[] { typeof(NotificationHelper) }) ?? view.Controller.GetType().GetMethod("SendEmails", Type.EmptyTypes);
            if (sendLocal != null)
            {
                // The e-mail screen shown is the e-mail tab of its print screen, made active.
                view.Controller.GetType().GetProperty("isTabActivated")?.SetValue(view.Controller, true);
                add("Send E-mail", () => SendEmails(view.Controller, sendLocal));
            }
            if (view.Controller is EnterSalesInvoiceController invoice && view.DataRecord != null && !view.Controller.Context.IsReadOnly)
            {
                add("Back Order", () => BackOrder(view, invoice, perform, alert));
                if (invoice.IsPaymentScheduleAvailable())
                {
                    add("Payment Schedule", () => invoice.ExecutePaymentScheduleAction());
                }
            }
        }

        /// <summary>The steps a print or e-mail screen takes to choose its form, in order: the purchases', advices' and statements' kind of form, then the form; the invoices' both at once.</summary>
        private static readonly string[] FormSteps = { "ResetFormTemplateType", "SetDefaultFormForType", "SetFormTemplate", "SetPrintStatementsFilter", "SetPrintParametersFilter" };

        /// <summary>A screen that chooses the form for the kind of documents it lists (the last used, or the first) does so, as its view did: the kind's forms, then the form.</summary>
        internal static void ChooseForm(IController controller)
        {
            foreach (var step in FormSteps)
            {
                controller.GetType().GetMethod(step, Type.EmptyTypes)?.Invoke(controller, null);
            }
        }

        /// <summary>
        /// The rows ticked are e-mailed: an online file through the online notification service
        /// (SendEmails, SendOnlineEmails), a file on this computer through the mail program, by the path that takes
        /// a notification helper, or by the one path that makes its own helper (the pay slips, receipts and advices).
        /// </summary>
        private static void SendEmails(IController controller, MethodInfo sendLocal)
        {
            ChooseForm(controller);
            var sendOnline = controller.GetType().GetMethod("SendEmails", Type.EmptyTypes) ?? controller.GetType().GetMethod("SendOnlineEmails", Type.EmptyTypes);
            // A screen that takes its form from the filter (the pay slips: the form last used) has it chosen first, as its view did.
            controller.GetType().GetMethod("SetFilterParameter", Type.EmptyTypes)?.Invoke(controller, null);
            if (controller.Context.IsOnlineFile && sendOnline != null || sendLocal.GetParameters().Length == 0)
            {
                sendOnline.Invoke(controller, null);
            }
            else
            {
                sendLocal.Invoke(controller, new object[] { new NotificationHelper(controller.Context) });
            }
            // What was sent is no longer waiting: the tab lists anew, as a print tab does after Print.
            controller.GetType().GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(controller, new object[] { true });
        }

        /// <summary>The quote or order chosen opens as a new order or invoice made from it; once that is recorded, the register lists anew.</summary>
        private static void Convert(GenericView view, SalesRegisterController register, UIViewType target)
        {
            var row = view.SelectedItem as IUISalesRegister;
            var conversion = Conversions.FirstOrDefault(c => c.SaleType == row?.SaleType && c.View == target);
            if (conversion.SaleType == null)
            {
                return;
            }
            object sale = conversion.Action == SaleRegisterLoadAction.ConvertOrderToInvoice ? register.GetOrder(row.Id).BusinessObject : (object)register.GetQuote(row.Id).BusinessObject;
            register.Context.Presenter.ShowUIView(conversion.View, new EntityInfo(null, null, EditMode.New, conversion.Form, row.Id, null, conversion.Action, sale), args => register.InvokeUIRefresh());
        }

        /// <summary>
        /// The quote or order chosen opens as a new order, bill or receipt of items made from it; once that is recorded, the register lists anew.
        /// Items are received only on an order of the item layout with units left to receive (src's HaveItemsToReceive).
        /// </summary>
        private static void Convert(GenericView view, UI.Controllers.Purchases.PurchaseBillController purchases, string text, IMessageBoxAlert alert)
        {
            var row = view.SelectedItem as IUIPurchaseRegister;
            foreach (var conversion in PurchaseConversions.Where(c => c.Text == text && c.PurchaseType == row?.PurchaseType))
            {
                if (conversion.Action == PurchaseRegisterLoadAction.ReceiveOrderItems && (!purchases.IsOrderItemType(row.Id) || purchases.GetOrder(row.Id).BusinessObject.Status == API.Enums.PurchaseOrderStatus.Received))
                {
                    alert.Show(MessageBoxAlertType.Information, "The order has no items to receive.", view.Text);
                    return;
                }
                object purchase = row.PurchaseType == "Order" ? purchases.GetOrder(row.Id) : (object)purchases.GetQuote(row.Id);
                purchases.Context.Presenter.ShowUIView(conversion.View, new EntityInfo(null, null, EditMode.New, conversion.Form, row.Id, null, conversion.Action, purchase), args => purchases.InvokeUIRefresh());
            }
        }

        /// <summary>The sale or bill chosen (a customer credit or supplier debit) opens on the screen that settles it; once that is recorded, the register lists anew.</summary>
        private static void Settle(GenericView view, string kind, UIViewType settle)
        {
            var row = view.SelectedItem as IUIPurchaseRegister;
            var sale = view.SelectedItem as IUISalesRegister;
            if ((row?.PurchaseType ?? sale?.SaleType) == kind)
            {
                var refresh = view.Controller.GetType().GetMethod("InvokeUIRefresh", Type.EmptyTypes);
                view.Controller.Context.Presenter.ShowUIView(settle, new EntityInfo(null, null, EditMode.New, row?.Id ?? sale.Id), args => refresh.Invoke(view.Controller, null));
            }
        }

        /// <summary>
        /// The customer's slips to bill (those with an amount billed, or ticked), their adjustments kept, open as the
        /// lines of a new time billing invoice; recording the invoice bills them, and the slips screen closes with it.
        /// </summary>
        private static void PrepareInvoice(GenericView view, UI.Controllers.TimeBilling.TimeBillingInvoice.InvoiceSummaryListController slips)
        {
            var toBill = slips.GetActivitySlipsToInvoice().ToList();
            if (toBill.Count == 0)
            {
                return;
            }
            slips.UpdateActivitySlipList(slips.DataList);
            var transaction = slips.GetActivitySlipTranscation(toBill);
            slips.Context.Presenter.ShowUIView(UIViewType.SaleInvoiceView, new EntityInfo(null, null, EditMode.New, API.Enums.LayoutType.TimeBilling, toBill[0].CustomerId, transaction, null, false, false));
            var invoice = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.SaleInvoiceView);
            if (invoice?.Controller is EnterSalesInvoiceController sale)
            {
                // The invoice keeps the slips it bills, which its new record's hook (run as its view shows the record) let go.
                sale.ActivitySlipTransaction = transaction;
                invoice.FormClosed += (sender, e) => view.Close();
            }
        }

        /// <summary>
        /// The items short are listed on the back order screen, each back ordered unless another
        /// action is chosen there; as it closes, the invoice sells what is on hand and back orders the rest.
        /// </summary>
        private static void BackOrder(GenericView view, EnterSalesInvoiceController invoice, Action<Action> perform, IMessageBoxAlert alert)
        {
            if (!invoice.IsNegativeInventory(out var shortList))
            {
                alert.Show(MessageBoxAlertType.Information, "No item on the invoice is short.", view.Text);
                return;
            }
            var list = shortList.ToList();
            invoice.Context.Presenter.ShowUIView(UIViewType.BackOrderList, new EntityInfo(null, null, EditMode.None, BackOrderListAction.BackOrder, list));
            var dialog = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.BackOrderList);
            if (dialog != null)
            {
                dialog.FormClosed += (sender, e) => perform(() => invoice.PerformBackOrderThis(list));
            }
        }
    }
}
