using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class PresenterTests
    {
        /// <summary>Screens that only open on what the screen opening them passes: what each needs.</summary>
        private static readonly Dictionary<UIViewType, string> NeedParameters = new Dictionary<UIViewType, string>
        {
            { UIViewType.AgedPayableAnalysis, "the card's id, from the card it analyses" },
            { UIViewType.BankingAndDepositAdjustment, "the calling screen and its reconciliation header or deposit, from either" },
            { UIViewType.BackOrderList, "the action and the back orders, from the sale" },
            { UIViewType.BuildItemRecap, "the transaction to recap, from its screen" },
            { UIViewType.CheckInCompanyFile, "the online company file's id, from the file being checked in" },
            { UIViewType.ChooseSchedulePayments, "EditMode.New, from the sale's payment schedule" },
            { UIViewType.CreateCopyCashPayment, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyCashReceipt, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyGeneralAccounting, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyPurchase, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyPurchaseOrder, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyPurchaseQuote, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopySale, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopySaleOrder, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopySaleQuote, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreateCopyTransferMoney, "the recurring transaction to copy, from the recurring transactions list" },
            { UIViewType.CreditTerms, "the sale's or purchase's credit terms, from its screen" },
            { UIViewType.CustomerReimburse, "the customer's card id, from the sale that reimburses its expenses" },
            { UIViewType.DepositSchedule, "the invoice's total, dates and schedules" },
            { UIViewType.DownloadCompanyFile, "the online company file, the local file name and whether to check it out, from the check-out" },
            { UIViewType.DuplicateFileName, "the proposed company file name, from the check-out" },
            { UIViewType.Email, "the form, card and saved sale to e-mail, from the sale or purchase screen" },
            { UIViewType.EmployeeReviewAndComplete, "the employee card, its payroll details and the onboarding journey category" },
            { UIViewType.HistoricalPurchaseRecap, "the transaction to recap, from its screen" },
            { UIViewType.HistoricalSaleRecap, "the transaction to recap, from its screen" },
            { UIViewType.ImportBankFeedEducation, "the account and the file chosen on the import screen" },
            { UIViewType.InProductMessaging, "the product message to show" },
            { UIViewType.InventoryAdjustmentRecap, "the transaction to recap, from its screen" },
            { UIViewType.InvoiceSummaryList, "the customer (its slip summary or id), as chosen on the time billing customers list" },
            { UIViewType.JobReimburse, "the customer's card id, from the sale that reimburses its jobs" },
            { UIViewType.JournalTransactions, "the transaction to recap, from the pay superannuation screen" },
            { UIViewType.LibraryBrowser, "what to do with the file chosen" },
            { UIViewType.MatchTransaction, "the account and the statement line, from the unmatched statement lines" },
            { UIViewType.PayBillRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayEmployeeBankingDetails, "the recorded pay's split, net pay, employee and read-only flag, from the older pay employee screen" },
            { UIViewType.PayEmployeeJobSelection, "the line of the recorded pay, from the older pay employee screen" },
            { UIViewType.PayEmployeeLeaveTrackingInfo, "the recorded pay and its hourly line, from the older pay employee screen" },
            { UIViewType.PayEmployeeRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayEmployeeTemplateRecapTransaction, "the transaction to recap, from its screen" },
            { UIViewType.EmployeeSelectPayCategories, "the employee and the pay run's categories, from the employee's pay" },
            { UIViewType.LeaveTrackingInfo, "the hourly line and the pay period, from the employee's pay" },
            { UIViewType.PayEmployeeTemplateProperties, "the employee's pay whose bank accounts are set, from the employee's pay" },
            { UIViewType.PayLiabilitiesRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayRefundRecap, "the transaction to recap, from its screen" },
            { UIViewType.PaySuperannuationRecap, "the transaction to recap, from its screen" },
            { UIViewType.PaymentDetails, "the payment details action" },
            { UIViewType.PaymentOptions, "the payment options and template mode, from the sale" },
            { UIViewType.PaymentScheduleEdit, "the invoice's schedules, total and dates" },
            { UIViewType.PayrollJobAllocationForm, "the pay line whose jobs are allocated, from the employee's pay" },
            { UIViewType.ProcessPayroll, "payroll set up (its setup checks pass before it opens), from the payroll settings, linked accounts and tax tables" },
            { UIViewType.ProcessPayroll_PayEmployee, "the pay run, the employee's pay and the reference data (ProcessPayrollArgs), from the employees' pays of the pay run" },
            { UIViewType.PurchaseEventRecap, "the transaction to recap, from its screen" },
            { UIViewType.PurchaseOrderRecap, "the transaction to recap, from its screen" },
            { UIViewType.PurchaseOrderReceiveItemRecap, "the transaction to recap, from its screen" },
            { UIViewType.PurchaseReceiveItemsView, "opened new, the linked bank account that a file made by New Company File has" },
            { UIViewType.ReceivableAnalysis, "the card's id, from the card it analyses" },
            { UIViewType.ReceiveMoneyRecap, "the transaction to recap, from its screen" },
            { UIViewType.ReceivePaymentRecap, "the transaction to recap, from its screen" },
            { UIViewType.ReceiveRefundRecap, "the transaction to recap, from its screen" },
            { UIViewType.RecordJournalRecap, "the transaction to recap, from its screen" },
            { UIViewType.RecurringTransactionScheduleCashPaymentEvent, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleCashReceiptEvent, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleGeneralAccountingEvent, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleList, "the template type to list" },
            { UIViewType.RecurringTransactionSchedulePurchaseEvent, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionSchedulePurchaseOrder, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionSchedulePurchaseQuote, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleSaleEvent, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleSaleOrder, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleSaleQuote, "the transaction to schedule, from its screen" },
            { UIViewType.RecurringTransactionScheduleTransferMoney, "the transaction to schedule, from its screen" },
            { UIViewType.SaleEventRecap, "the transaction to recap, from its screen" },
            { UIViewType.SaleOrderRecap, "the transaction to recap, from its screen" },
            { UIViewType.SaleOrderView, "opened new, the linked bank account that a file made by New Company File has" },
            { UIViewType.SettlePurchaseReturnRecap, "the transaction to recap, from its screen" },
            { UIViewType.SettleSaleReturnRecap, "the transaction to recap, from its screen" },
            { UIViewType.SpendMoneyRecap, "the transaction to recap, from its screen" },
            { UIViewType.SplitPayments, "EditMode.New, from the sale" },
            { UIViewType.TaxInformation, "the transaction whose tax it shows, from its screen" },
            { UIViewType.TransferMoneyRecap, "the transaction to recap, from its screen" },
            { UIViewType.UACUserSelection, "its three selection parameters" },
            { UIViewType.UnmatchedStatementTransactions, "the account and the imported statement lines, from the reconciliation" },
            { UIViewType.UpdateDownload, "the update on offer and its download manager, from the update check" },
            { UIViewType.UpdateNotify, "the update on offer and the company file's update context, from the update check" },
            { UIViewType.UploadFileToCloud, "the company file to upload, from the main window" },
            { UIViewType.UserAccess, "its three selection parameters" },
            { UIViewType.Welcome, "the recent files list and the application, from the main window" },
        };

        /// <summary>Dialogs a screen opens while it starts are answered as cancelled instead of shown.</summary>
        private sealed class CancellingPresenter : UIViewPresenter
        {
            public CancellingPresenter(Form mainWindow) : base(mainWindow, UIContextFactory.Create)
            {
            }

            public override object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod) => DialogResult.Cancel;
        }

        internal sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return DialogResult.Cancel;
            }
        }

        [Fact]
        public void EveryMappedViewTypeOpensItsScreenOnANewCompanyFile()
        {
            OpenEachMappedScreen((viewType, controller, failures) => { });
        }

        /// <summary>A list screen opened on a new file loads its list (an empty one) without an error, which its view would only show as an empty list.</summary>
        [Fact]
        public void EveryMappedListScreenLoadsItsListOnANewCompanyFile()
        {
            OpenEachMappedScreen((viewType, controller, failures) =>
            {
                var load = controller.GetType().GetMethod("GetDataObjectList", BindingFlags.Instance | BindingFlags.NonPublic);
                if (load == null || load.DeclaringType.Namespace == "VALNEVIK.Huxley.UI.Controllers.Base")
                {
                    return;
                }
                // A list the screen loads in the background is waited for, so the two loads don't read the file at once.
                FieldInfo worker = null;
                for (var type = controller.GetType(); type != null && worker == null; type = type.BaseType)
                {
                    worker = type.GetField("_backGroundWorker", BindingFlags.Instance | BindingFlags.NonPublic);
                }
                for (var waited = 0; (worker?.GetValue(controller) as BackgroundWorker)?.IsBusy == true && waited < 200; waited++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                try
                {
                    (load.Invoke(controller, null) as IEnumerable)?.Cast<object>().ToList();
                }
                catch (TargetInvocationException ex)
                {
                    failures.Add(viewType + ": list failed to load: " + ex.InnerException);
                }
            });
        }

        /// <summary>Opens each mapped screen that needs no parameters through the presenter on a new file, checks it, and fails with what did not open or failed the check.</summary>
        private static void OpenEachMappedScreen(Action<UIViewType, IController, List<string>> check)
        {
            var folder = Path.Combine(Path.GetTempPath(), "huxley-" + Guid.NewGuid().ToString("N"));
            var failures = new List<string>();
            var current = UIViewType.None;
            // A modal box a screen shows itself is closed and counted as a failure, so the test fails rather than waits.
            var guard = new Timer { Interval = 3000 };
            guard.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    failures.Add(current + ": showed \"" + form.Text + "\"");
                    form.Close();
                }
            };
            using (var window = new MainWindow())
            {
                var presenter = new CancellingPresenter(window);
                var alerts = new RecordingAlert();
                window.Presenter = presenter;
                presenter.SetApplication(new UIApplication());
                presenter.MessageBoxAlert = alerts;
                presenter.SetActiveCompanyFile(CompanyFileDatabase.Create(Path.Combine(folder, "Company.hux")));
                // Screens open for the new file's Administrator, signed in as on the Login screen.
                ((UserLoginContext)UIContextFactory.Create(presenter, UIViewType.UserLogin)).Login("Administrator", string.Empty);
                guard.Start();
                foreach (var viewType in UIViewPresenter.ViewTypes.Where(v => UIViewPresenter.GetControllerType(v) != null && !NeedParameters.ContainsKey(v)).OrderBy(v => v.ToString()))
                {
                    current = viewType;
                    alerts.Messages.Clear();
                    presenter.ShowUIView(viewType, EntityInfo.Empty);
                    // A screen that holds others (enter sales) opens the one that it holds.
                    var form = presenter.GetOpenFormOfType(viewType) ?? window.MdiChildren.LastOrDefault();
                    var controller = (form as GenericView)?.Controller ?? (form as LoadTaxTablesView)?.Controller;
                    if (controller == null || !controller.IsInitialised)
                    {
                        failures.Add(viewType + ": did not open" + string.Concat(alerts.Messages.Select(m => "; " + m)));
                    }
                    else
                    {
                        check(viewType, controller, failures);
                    }
                    presenter.HideConfirmationMessageOnOpenWindows();
                    presenter.CloseAllFormsExcept();
                }
                guard.Dispose();
                presenter.SetActiveCompanyFile(null);
            }
            Directory.Delete(folder, true);
            Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
        }
    }
}
