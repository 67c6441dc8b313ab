using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The sale and purchase jobs that a screen reaches through its controller and a second screen:
    /// the sales register converts the quote or order chosen into an order or invoice; the purchases
    /// register settles the supplier debit chosen; an invoice back orders the items it sells beyond
    /// what is on hand, and opens its payment schedule where the controller says one is available;
    /// e-mail screens send the rows ticked.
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

        public static void AddButtons(GenericView view, Action<string, Action> add, Action<Action> perform, IMessageBoxAlert alert)
        {
            if (view.Controller is SalesRegisterController register)
            {
                // The register lists the sales of this month, as its filter starts.
                register.SetSearchFilter(new SaleRegisterFilter());
                register.InvokeUIRefresh();
                add("Convert to Order", () => Convert(view, register, UIViewType.SaleOrderView));
                add("Convert to Invoice", () => Convert(view, register, UIViewType.SaleInvoiceView));
            }
            if (view.Controller is UI.Controllers.Purchases.PurchaseBillController purchases)
            {
                // The supplier debit chosen is settled: applied to the supplier's bills, or refunded by the supplier.
                add("Apply to Purchase", () => Settle(view, purchases, UIViewType.ApplyPurchaseReturn));
                add("Receive Refund", () => Settle(view, purchases, UIViewType.RefundFromSupplier));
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

        /// <summary>
        /// The rows ticked are e-mailed: an online file through the online notification service
        /// (SendEmails, SendOnlineEmails), a file on this computer through the mail program, by the path that takes
        /// a notification helper, or by the one path that makes its own helper (the pay slips, receipts and advices).
        /// </summary>
        private static void SendEmails(IController controller, MethodInfo sendLocal)
        {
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

        /// <summary>The bill chosen (a supplier debit) opens on the screen that settles it; once that is recorded, the register lists anew.</summary>
        private static void Settle(GenericView view, UI.Controllers.Purchases.PurchaseBillController purchases, UIViewType settle)
        {
            if (view.SelectedItem is IUIPurchaseRegister row && row.PurchaseType == "Bill")
            {
                purchases.Context.Presenter.ShowUIView(settle, new EntityInfo(null, null, EditMode.New, row.Id), args => purchases.InvokeUIRefresh());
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
