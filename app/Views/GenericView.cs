using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The one view of every screen: the controller's record in a property grid bound to it, or
    /// its list in a grid, and a button for each thing the controller offers, found by reflection.
    /// </summary>
    public partial class GenericView : Form
    {
        private readonly BeginNotificationRefreshMethod _refreshMethod;
        private readonly DataGridView _grid;
        private readonly PropertyGrid _propertyGrid;
        private readonly IMessageBoxAlert _alert;
        private readonly Dictionary<(Type, bool), IBaseLookupController> _lookups = new Dictionary<(Type, bool), IBaseLookupController>();
        private readonly bool _openedUnchanged;
        private readonly IList _settingsRows;
        private readonly bool _locked;
        private bool _recorded;
        private bool _handedOn;

        /// <summary>The lookup controllers of the program, each offering the rows of one kind of record.</summary>
        private static readonly Lazy<List<Type>> LookupControllers = new Lazy<List<Type>>(() => typeof(IBaseLookupController).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && LookupArguments(t) != null).OrderBy(t => t.Name).ToList());

        /// <summary>The recap of each transaction screen: the journal its record would post.</summary>
        private static readonly Dictionary<Type, UIViewType> Recaps = new Dictionary<Type, UIViewType>
        {
            { typeof(UI.Controllers.Accounts.TransferMoneyController), UIViewType.TransferMoneyRecap },
            { typeof(UI.Controllers.Banking.ReceiveMoneyController), UIViewType.ReceiveMoneyRecap },
            { typeof(UI.Controllers.Banking.SpendMoneyController), UIViewType.SpendMoneyRecap },
            { typeof(UI.Controllers.InventoryItems.AdjustInventoryController), UIViewType.InventoryAdjustmentRecap },
            { typeof(UI.Controllers.InventoryItems.BuildItemController), UIViewType.BuildItemRecap },
            { typeof(UI.Controllers.Payroll.PayLiabilitiesController), UIViewType.PayLiabilitiesRecap },
            { typeof(UI.Controllers.Payroll.ProcessPayroll.PayEmployeeController), UIViewType.PayEmployeeRecap },
            { typeof(UI.Controllers.Purchases.ApplyToPurchaseController), UIViewType.SettlePurchaseReturnRecap },
            { typeof(UI.Controllers.Purchases.EnterPurchasesBillController), UIViewType.PurchaseEventRecap },
            { typeof(UI.Controllers.Purchases.EnterPurchasesOrderController), UIViewType.PurchaseOrderRecap },
            { typeof(UI.Controllers.Purchases.EnterReceiveItemsController), UIViewType.PurchaseOrderReceiveItemRecap },
            { typeof(UI.Controllers.Purchases.PayBillController), UIViewType.PayBillRecap },
            { typeof(UI.Controllers.Purchases.SettleReturnsAndDebitsController), UIViewType.ReceiveRefundRecap },
            { typeof(UI.Controllers.RecordJournal.RecordJournalController), UIViewType.RecordJournalRecap },
            { typeof(UI.Controllers.Sales.ApplyToSaleController), UIViewType.SettleSaleReturnRecap },
            { typeof(UI.Controllers.Sales.EnterSalesInvoiceController), UIViewType.SaleEventRecap },
            { typeof(UI.Controllers.Sales.EnterSalesOrderController), UIViewType.SaleOrderRecap },
            { typeof(UI.Controllers.Sales.PayRefundController), UIViewType.PayRefundRecap },
            { typeof(UI.Controllers.Sales.ReceivePaymentController), UIViewType.ReceivePaymentRecap },
            { typeof(UI.Controllers.SalesAndPurchases.HistoricalPurchaseController), UIViewType.HistoricalPurchaseRecap },
            { typeof(UI.Controllers.SalesAndPurchases.HistoricalSaleController), UIViewType.HistoricalSaleRecap },
        };

        /// <summary>The bank register's recap follows the kind of transaction entered in it.</summary>
        private static readonly Dictionary<Type, UIViewType> HelperRecaps = new Dictionary<Type, UIViewType>
        {
            { typeof(UI.Model.Facades.Banking.UIPayBillHelperObject), UIViewType.PayBillHelperRecap },
            { typeof(UI.Model.Facades.Banking.UIPurchaseHelperObject), UIViewType.PurchaseHelperRecap },
            { typeof(UI.Model.Facades.Banking.UIReceiveMoneyHelperObject), UIViewType.ReceiveMoneyHelperRecap },
            { typeof(UI.Model.Facades.Banking.UIReceivePaymentHelperObject), UIViewType.ReceivePaymentHelperRecap },
            { typeof(UI.Model.Facades.Banking.UISaleHelperObject), UIViewType.SaleHelperRecap },
            { typeof(UI.Model.Facades.Banking.UISpendMoneyHelperObject), UIViewType.SpendMoneyHelperRecap },
        };

        /// <summary>The advanced filters screen of each print screen's filter, found by the type of the filter it holds.</summary>
        private static readonly Dictionary<Type, UIViewType> AdvancedFilters = new Dictionary<Type, UIViewType>
        {
            { typeof(UI.Model.Facades.Banking.UIPrintAdvicesEmailFilter), UIViewType.PrintAdvicesAdvancedFilters },
            { typeof(UI.Model.Facades.Banking.UIPrintAdvicesFilter), UIViewType.PrintAdvicesPrintAdvancedFilters },
            { typeof(UI.Model.Facades.Banking.UIPrintChequesFilter), UIViewType.PrintingChequesAdvancedFilters },
            { typeof(UI.Model.Facades.Payroll.UIPrintEmailPaySlipsFilter), UIViewType.PrintPaySlipsAdvancedFilters },
            { typeof(UI.Model.Facades.Payroll.UIPrintSuperChoiceFilter), UIViewType.PrintSuperannuationChoiceAdvancedFilters },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIPrintInvoicesFilter), UIViewType.PrintInvoicesAdvancedFilters },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIPrintPurchasesFilter), UIViewType.PrintPurchasesAdvancedFilters },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIPrintReceiptsFilter), UIViewType.PrintReceiptsAdvancedFilters },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIPrintStatementsFilter), UIViewType.PrintStatementsAdvancedFilters },
        };

        /// <summary>
        /// The print screens whose filter carries the form of its kind, given as the kind is set, which their UpdateFilter keeps as the kind's last used: the statements' tabs,
        /// the invoices', purchases' and advices' tabs; and the kinds each has a form for, which alone its advanced filters offer (src's ResetFormTemplateType and SetDefaultFormForType refuse any other).
        /// </summary>
        private static readonly Dictionary<Type, object[]> FiltersWithForm = new Dictionary<Type, object[]>
        {
            { typeof(UI.Controllers.Banking.PrintAdvicesPrintingController), new object[] { PaymentTypeFilter.All, PaymentTypeFilter.Cheque, PaymentTypeFilter.EFT } },
            { typeof(UI.Controllers.Banking.PrintAdvicesEmailController), new object[] { PaymentTypeFilter.All, PaymentTypeFilter.Cheque, PaymentTypeFilter.Bpay } },
            { typeof(UI.Controllers.Sales.PrintStatementsPrintingController), new object[] { StatementTypeFilter.Brief, StatementTypeFilter.OverDue } },
            { typeof(UI.Controllers.Sales.PrintStatementsEmailController), new object[] { StatementTypeFilter.Customers, StatementTypeFilter.Suppliers } },
            {
                typeof(UI.Controllers.Sales.PrintInvoicesPrintingController), new object[]
                {
                    SalesTypesDetailed.Invoice, SalesTypesDetailed.Order, SalesTypesDetailed.CashSale, SalesTypesDetailed.Quote, SalesTypesDetailed.ItemLabel, SalesTypesDetailed.OrderLabel, SalesTypesDetailed.CashSaleLabel,
                    SalesTypesDetailed.QuoteLabel, SalesTypesDetailed.InvoicePackingSlip, SalesTypesDetailed.InvoiceOrderPackingSlip, SalesTypesDetailed.CashSalePackingSlip,
                }
            },
            { typeof(UI.Controllers.Sales.PrintInvoicesEmailController), new object[] { SalesTypesDetailed.ServiceInvoice, SalesTypesDetailed.TimeBillingInvoice, SalesTypesDetailed.ProductInvoice, SalesTypesDetailed.ProductOrder } },
            { typeof(UI.Controllers.SalesAndPurchases.PrintPurchasesPrintingController), new object[] { PurchaseType.OrderToBeBilled, PurchaseType.OrderToBeDelivered, PurchaseType.OrderBehind } },
            { typeof(UI.Controllers.SalesAndPurchases.PrintPurchasesEmailController), new object[] { PurchaseType.Item, PurchaseType.Service, PurchaseType.Both } },
        };

        /// <summary>
        /// The advanced filters screens whose controller gives the filter the form of the kind it asks for (the last used, or the first), chosen anew
        /// as their views did once the kind was chosen (src's ResetFormTemplateType): done as the filter is recorded, which src refuses for a kind it has no form for.
        /// Opened by a tab that chooses the form itself (FiltersWithForm), the screen is recorded by the tab alone: its own form and save know other kinds than the tab's.
        /// </summary>
        private static readonly Dictionary<Type, Action<IController>> KindForms = new Dictionary<Type, Action<IController>>
        {
            { typeof(UI.Controllers.Banking.PrintAdvicesAdvancedFiltersController), c => ((UI.Controllers.Banking.PrintAdvicesAdvancedFiltersController)c).ResetFormTemplateType() },
            { typeof(UI.Controllers.Banking.PrintAdvicesPrintAdvancedFiltersController), c => ((UI.Controllers.Banking.PrintAdvicesPrintAdvancedFiltersController)c).ResetFormTemplateType() },
            { typeof(UI.Controllers.Sales.PrintInvoicesAdvancedFiltersController), c => ((UI.Controllers.Sales.PrintInvoicesAdvancedFiltersController)c).ResetFormTemplateType(true) },
            { typeof(UI.Controllers.SalesAndPurchases.PrintPurchasesAdvancedFiltersController), c => ((UI.Controllers.SalesAndPurchases.PrintPurchasesAdvancedFiltersController)c).ResetFormTemplateType(RF.API.FormTemplates.FormSubCategories.None) },
        };

        /// <summary>The schedule screen that saves each transaction screen's record as recurring, and the entity it schedules.</summary>
        private static readonly Dictionary<Type, (UIViewType View, Type Entity)> Schedules = new Dictionary<Type, (UIViewType, Type)>
        {
            { typeof(UI.Controllers.Accounts.TransferMoneyController), (UIViewType.RecurringTransactionScheduleTransferMoney, typeof(API.Entities.ITransferMoneyEvent)) },
            { typeof(UI.Controllers.Banking.ReceiveMoneyController), (UIViewType.RecurringTransactionScheduleCashReceiptEvent, typeof(API.Entities.ICashReceiptEvent)) },
            { typeof(UI.Controllers.Banking.SpendMoneyController), (UIViewType.RecurringTransactionScheduleCashPaymentEvent, typeof(API.Entities.ICashPaymentEvent)) },
            { typeof(UI.Controllers.Purchases.EnterPurchasesBillController), (UIViewType.RecurringTransactionSchedulePurchaseEvent, typeof(API.Entities.IPurchaseEvent)) },
            { typeof(UI.Controllers.Purchases.EnterPurchasesOrderController), (UIViewType.RecurringTransactionSchedulePurchaseOrder, typeof(API.Entities.IPurchaseOrder)) },
            { typeof(UI.Controllers.Purchases.EnterPurchasesQuoteController), (UIViewType.RecurringTransactionSchedulePurchaseQuote, typeof(API.Entities.IPurchaseQuote)) },
            { typeof(UI.Controllers.RecordJournal.RecordJournalController), (UIViewType.RecurringTransactionScheduleGeneralAccountingEvent, typeof(API.Entities.IGeneralAccountingEvent)) },
            { typeof(UI.Controllers.Sales.EnterSalesInvoiceController), (UIViewType.RecurringTransactionScheduleSaleEvent, typeof(API.Entities.ISaleEvent)) },
            { typeof(UI.Controllers.Sales.EnterSalesOrderController), (UIViewType.RecurringTransactionScheduleSaleOrder, typeof(API.Entities.ISaleOrder)) },
            { typeof(UI.Controllers.Sales.EnterSalesQuoteController), (UIViewType.RecurringTransactionScheduleSaleQuote, typeof(API.Entities.ISaleQuote)) },
        };

        /// <summary>The screen that copies a recurring transaction of each kind.</summary>
        private static readonly Dictionary<TemplateType, UIViewType> Copies = new Dictionary<TemplateType, UIViewType>
        {
            { TemplateType.JournalTransactionTransaction, UIViewType.CreateCopyGeneralAccounting },
            { TemplateType.PurchaseBillSubTransaction, UIViewType.CreateCopyPurchase },
            { TemplateType.PurchaseOrderSubTransaction, UIViewType.CreateCopyPurchaseOrder },
            { TemplateType.PurchaseQuoteSubTransaction, UIViewType.CreateCopyPurchaseQuote },
            { TemplateType.ReceiveMoneyAccountTransaction, UIViewType.CreateCopyCashReceipt },
            { TemplateType.SaleInvoiceSubTransaction, UIViewType.CreateCopySale },
            { TemplateType.SaleOrderSubTransaction, UIViewType.CreateCopySaleOrder },
            { TemplateType.SaleQuoteSubTransaction, UIViewType.CreateCopySaleQuote },
            { TemplateType.SpendMoneyAccountTransaction, UIViewType.CreateCopyCashPayment },
            { TemplateType.TransferMoneyEvent, UIViewType.CreateCopyTransferMoney },
            { TemplateType.TransferMoneyTransaction, UIViewType.CreateCopyTransferMoney },
        };

        /// <summary>The older pay screen's dialogs, opened on its pay or its line chosen, with the parameters each controller reads (the last: read-only).</summary>
        private static readonly Dictionary<UIViewType, Func<UI.Controllers.Payroll.ProcessPayroll.PayEmployeeController, UIEmployeePaymentEventFinancialLine, bool, object[]>> PayDialogs = new Dictionary<UIViewType, Func<UI.Controllers.Payroll.ProcessPayroll.PayEmployeeController, UIEmployeePaymentEventFinancialLine, bool, object[]>>
        {
            { UIViewType.PayEmployeeBankingDetails, (pay, line, readOnly) => new object[] { pay.SetEmployeePaymentEventAllocations(pay.CreateUiEmployeePaymentEventAllocations(pay.DataRecord.EmployeePaymentEventAllocations)), new UIAmount(pay.DataRecord.Amount ?? 0), pay.DataRecord.Employee.Id, pay.DataRecord.EmployeeName, readOnly } },
            { UIViewType.PayEmployeeJobSelection, (pay, line, readOnly) => new object[] { line, readOnly, pay.InReversalMode } },
            { UIViewType.PayEmployeeLeaveTrackingInfo, (pay, line, readOnly) => new object[] { pay.DataRecord, line?.BusinessObject is API.Entities.PayrollAU.IEmployeePaymentEventHourlyWagesLine hourly ? new UIEmployeePaymentEventHourlyWagesLine(hourly) : null, readOnly } },
        };

        /// <summary>The steps a screen leads its job through, each a screen of its own (Process Payroll: pay period, employees' pay, payments); the first opens with it, and a step recorded opens the next.</summary>
        private static readonly Dictionary<UIViewType, UIViewType[]> Steps = new Dictionary<UIViewType, UIViewType[]>
        {
            { UIViewType.ProcessPayroll, new[] { UIViewType.ProcessPayroll_SelectPayPeriod, UIViewType.ProcessPayroll_SelectEditEmployeesPay, UIViewType.ProcessPayroll_ProcessPayments } },
        };

        /// <summary>List screens opened on the record whose rows they list: a card's aged analysis, a customer's reimbursable expenses or jobs, an item's locations; the pay slips and pay cheques, opened by the pay run to add them; and the transaction journal, opened by a screen on its journal.</summary>
        private static readonly UIViewType[] ListsOfRecord = { UIViewType.AgedPayableAnalysis, UIViewType.Cheque_PrintPayCheques, UIViewType.CustomerReimburse, UIViewType.GeneralJournalTransactions, UIViewType.ItemLocationSummary, UIViewType.JobReimburse, UIViewType.PayRun_PayslipOptionsView, UIViewType.ReceivableAnalysis, UIViewType.TransactionJournal };

        /// <summary>The kind of event whose transactions the transaction journal lists when opened on a journal.</summary>
        private static readonly Dictionary<UI.API.Enums.JournalTransactions, API.Enums.BusinessEventOfType> JournalsOpened = new Dictionary<UI.API.Enums.JournalTransactions, API.Enums.BusinessEventOfType>
        {
            { UI.API.Enums.JournalTransactions.Payroll, API.Enums.BusinessEventOfType.PayEmployees },
            { UI.API.Enums.JournalTransactions.PaySuperannuation, API.Enums.BusinessEventOfType.PaySuperannuation },
        };

        /// <summary>List screens of the company's settings, one row to a setting, changed in place and recorded together: the linked accounts, the accounts' and a job's opening balances, a job's budgets, the setup assistant's accounts and the identifiers.</summary>
        private static readonly UIViewType[] SettingsLists =
        {
            UIViewType.AccountOpeningBalances, UIViewType.BankingLinkedAccounts, UIViewType.ESAAccounts, UIViewType.ESALinkedAccounts, UIViewType.Identifier, UIViewType.JobBalances, UIViewType.JobBudgets, UIViewType.PayrollLinkedAccounts, UIViewType.PurchasesLinkedAccounts, UIViewType.SalesLinkedAccounts,
        };

        /// <summary>The record screen that each list's rows open on (Open, and New for a new record), with the parameters a row gives it.</summary>
        private static readonly Dictionary<Type, (UIViewType View, Func<IUIObject, object[]> Parameters)> RowScreens = new Dictionary<Type, (UIViewType, Func<IUIObject, object[]>)>
        {
            { typeof(UI.Model.Facades.Accounts.UIAccountSummary), (UIViewType.Account, null) },
            { typeof(UI.Model.Facades.Cards.UICard), (UIViewType.Card, row => new object[] { ((UI.Model.Facades.Cards.UICard)row).Type }) },
            { typeof(UI.Model.Facades.Currency.UICurrency), (UIViewType.Currency, null) },
            { typeof(UI.Model.Facades.Events.UIPurchaseRegister), (UIViewType.PurchaseBill, null) },
            { typeof(UI.Model.Facades.Events.UISaleRegister), (UIViewType.SaleInvoice, null) },
            { typeof(UI.Model.Facades.InventoryItems.UIItemSummary), (UIViewType.InventoryItem, null) },
            { typeof(UI.Model.Facades.Jobs.UIJobSummary), (UIViewType.Job, null) },
            { typeof(UI.Model.Facades.Locations.UILocationSummary), (UIViewType.Location, null) },
            { typeof(UI.Model.Facades.TaxCodes.UITaxCodeSummary), (UIViewType.TaxCode, null) },
            { typeof(UI.Model.Facades.TimeBilling.UIActivitySummary), (UIViewType.Activity, null) },
            { typeof(UI.Model.Facades.Cards.UIContactLog), (UIViewType.ContactLog, null) },
            { typeof(UI.Model.Facades.CustomLists.UICustomListValue), (UIViewType.CustomListsValue, null) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UIDeductionPayrollCategorySummary), (UIViewType.DeductionPayrollCategoryDetail, null) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UIEntitlementPayrollCategorySummary), (UIViewType.EntitlementDetail, null) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UIExpensePayrollCategorySummary), (UIViewType.ExpensePayrollCategoryDetail, null) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationPayrollCategorySummary), (UIViewType.SuperannuationPayrollCategoryDetail, row => new object[] { ((UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationPayrollCategorySummary)row).ContributionBasis }) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UITaxesPayrollCategorySummary), (UIViewType.TaxesPayrollCategoryDetail, null) },
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UIWagesPayrollCategorySummary), (UIViewType.HourlyWagesPayrollCategory, null) },
            { typeof(UI.Model.Facades.Payroll.UIEmploymentClassificationSummary), (UIViewType.EmploymentClassification, null) },
            { typeof(UI.Model.Facades.Payroll.UISuperannuationFundSummary), (UIViewType.SuperannuationFundDetail, null) },
            { typeof(UI.Model.Facades.SalesAndPurchases.UICommentSummary), (UIViewType.Comment, null) },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIPaymentMethodSummary), (UIViewType.PaymentMethod, null) },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIReferralSourceSummary), (UIViewType.ReferralSource, null) },
            { typeof(UI.Model.Facades.SalesAndPurchases.UIShippingMethodSummary), (UIViewType.ShippingMethod, null) },
            { typeof(UI.Model.Facades.TimeBilling.UIActivityLogSummary), (UIViewType.ActivitySlip, null) },
            { typeof(UI.Model.Facades.Cards.UICardJob), (UIViewType.Job, null) },
            { typeof(UI.Model.Facades.Reporting.UIReportBatchSummary), (UIViewType.ReportBatches, null) },
        };

        /// <summary>The kinds of record a list's New makes, a New button each, opened as the record RowKinds gives the kind: the super categories' three kinds.</summary>
        private static readonly Dictionary<Type, (string Text, object Kind)[]> NewKinds = new Dictionary<Type, (string, object)[]>
        {
            { typeof(UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationPayrollCategorySummary), new (string, object)[] { ("Superannuation Expense", API.Entities.PayrollAU.PayrollCategoryType.SuperannuationExpense), ("Superannuation Deduction Before Tax", API.Entities.PayrollAU.PayrollCategoryType.SuperannuationDeductionBeforeTax), ("Superannuation Deduction After Tax", API.Entities.PayrollAU.PayrollCategoryType.SuperannuationDeductionAfterTax) } },
        };

        /// <summary>The parameters a list's filter gives the record screens of its rows (Open and New): the card chosen on the contact log's and the activity log's filters, the custom list whose values are listed, the card whose jobs are listed.</summary>
        private static readonly Dictionary<Type, Func<IController, object[]>> ListParameters = new Dictionary<Type, Func<IController, object[]>>
        {
            { typeof(UI.Controllers.Cards.ContactLogController), list => new object[] { ((UI.Controllers.Cards.ContactLogController)list).ListFilter.Card?.Id } },
            { typeof(UI.Controllers.CustomLists.CustomListsValueController), list => new object[] { ((UI.Controllers.CustomLists.CustomListsValueController)list).FilterCustomList?.Id } },
            { typeof(UI.Controllers.TimeBilling.ActivityLogController), list => new object[] { ((UI.Controllers.TimeBilling.ActivityLogController)list).ActivityLogSummaryFilter.ProviderCardId } },
            { typeof(UI.Controllers.Cards.CardJobController), list => new object[] { ((UI.Controllers.Cards.CardJobController)list).LinkedCard } },
        };

        /// <summary>The record a sale's or purchase's register row stands for, by its kind: the enter sales or purchases screen opens the screen of that record.</summary>
        private static readonly Dictionary<object, Type> RowKinds = new Dictionary<object, Type>
        {
            { SaleRegisterType.Order, typeof(API.Entities.ISaleOrder) },
            { SaleRegisterType.Quote, typeof(API.Entities.ISaleQuote) },
            { SaleRegisterType.Sales, typeof(API.Entities.ISaleEvent) },
            { PurchaseRegisterType.Bill, typeof(API.Entities.IPurchaseEvent) },
            { PurchaseRegisterType.Order, typeof(API.Entities.IPurchaseOrder) },
            { PurchaseRegisterType.Quote, typeof(API.Entities.IPurchaseQuote) },
            { API.Entities.PayrollAU.PayrollCategoryType.SuperannuationDeductionAfterTax, typeof(UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationDeductionAfterTaxPayrollCategory) },
            { API.Entities.PayrollAU.PayrollCategoryType.SuperannuationDeductionBeforeTax, typeof(UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationDeductionBeforeTaxPayrollCategory) },
            { API.Entities.PayrollAU.PayrollCategoryType.SuperannuationExpense, typeof(UI.Model.Facades.Payroll.PayrollCategories.UISuperannuationExpensePayrollCategory) },
        };

        public GenericView(UIViewType viewType, IController controller, BeginNotificationRefreshMethod refreshMethod, bool isDialog, IMessageBoxAlert alert)
        {
            _alert = alert;
            ViewType = viewType;
            Controller = controller;
            _refreshMethod = refreshMethod;
            Text = Regex.Replace(viewType.ToString().Replace('_', ' '), "(?<=[a-z])(?=[A-Z])", " ");
            Width = 640;
            Height = 560;
            StartPosition = FormStartPosition.CenterParent;
            if (controller is UI.Controllers.Users.UserLoginController login)
            {
                Controls.Add(new LoginPanel(login));
                return;
            }
            if (controller is UI.Controllers.Timesheet.TimesheetEntryController timesheet)
            {
                Controls.Add(new TimesheetPanel(timesheet, alert, () => _refreshMethod?.Invoke(new UINotificationArgs(controller.EntInfo))));
                return;
            }

            var entityInfo = controller.EntInfo ?? EntityInfo.Empty;
            // A wizard's controller works on its WizardData, the record it shows and records.
            var wizardData = controller.GetType().GetProperty("WizardData") ?? (OwnRecords.TryGetValue(controller.GetType(), out var ownRecord) && ownRecord.Record != null ? controller.GetType().GetProperty(ownRecord.Record) : null);
            var showsRecord = !ListsOfRecord.Contains(viewType) && !DocumentLinks.Contains(viewType) && (entityInfo.Id != null || entityInfo.Mode != EditMode.None || wizardData != null);
            var filters = showsRecord ? new List<PropertyInfo>() : controller.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.PropertyType.IsEnum && p.CanRead && p.GetSetMethod() != null).ToList();
            foreach (var filter in filters.Where(f => Convert.ToInt64(f.GetValue(controller)) == 0))
            {
                var all = Enum.GetValues(filter.PropertyType).Cast<object>().FirstOrDefault(v => v.ToString().StartsWith("All"));
                if (all != null)
                {
                    filter.SetValue(controller, all);
                }
            }
            if (controller is UI.Controllers.Banking.BankRegisterController register)
            {
                // The register opens on the account last used, or the first bank account, and lists its transactions as it opens.
                register.InitialiseUIBankRegisterData(null);
                register.ViewController.UseWorker = false;
            }
            if (controller is UI.Controllers.Banking.PrintingChequesController cheques)
            {
                // The cheques are printed on the form last used, and listed from the linked cheque account or else the first bank account;
                // of the kind, dates and account the screen is opened on (a pay run's pay cheques), as the controller's initial values give them.
                cheques.SetFormTemplate();
                cheques.PrintChequesFilter.ChequeType = cheques.InitialChequeType;
                cheques.PrintChequesFilter.FromDate = cheques.InitialSelectedFromDate;
                cheques.PrintChequesFilter.ToDate = cheques.InitialSelectedToDate;
                cheques.PrintChequesFilter.AccountId = cheques.PrintChequesFilter.AccountId ?? controller.Context.CreateService<API.Services.Entities.IAccountService>().GetAllItems().FirstOrDefault(a => a.SubType == API.Entities.SubAccountType.Bank && !a.IsHeader)?.Id;
            }
            if (controller is UI.Controllers.Banking.PrepareElectronicPaymentsController electronicPayments && entityInfo.Parameters?.Length > 0)
            {
                // Opened on a payment type (a pay run's Launch Prepare Electronic Payments), it shows that type, as its initial value gives it.
                electronicPayments.PaymentTypeSelected = electronicPayments.InitialSelectedPaymentType;
            }
            if (controller is UI.Controllers.CashTransactions.TransactionJournalController journal)
            {
                // The journal lists from the first of this month to today, as its filter starts.
                journal.JournalFilter = new UI.Controllers.CashTransactions.TransactionJournalFilter();
                journal.LoadDataOnBackgroundWorker = false;
                // Opened on a journal (Pay Superannuation's or an employee's pay's Launch Journal), it lists that journal's transactions alone, of every source.
                var opened = ((UI.Model.Context.TransactionJournalContext)journal.Context).Journal = entityInfo.Parameters?.OfType<UI.API.Enums.JournalTransactions>().Select(j => JournalsOpened.TryGetValue(j, out var kind) ? kind : (API.Enums.BusinessEventOfType?)null).FirstOrDefault();
                journal.JournalSubType = opened != null ? UI.API.Enums.TransactionJournalSubType.Transactions : journal.JournalSubType;
            }
            if (controller is UI.Controllers.InventoryItems.ItemLocationSummaryController locations)
            {
                // The locations of the item screen that opens it; none for no item.
                locations.SetParentController(entityInfo);
                if (entityInfo.Id != null)
                {
                    // Its item session holds the item as the item screen's does.
                    ((ItemContext)controller.Context).GetContainerObject((int)entityInfo.Id);
                }
            }
            if (controller is UI.Controllers.AccountRegisters.AccountRegistersController accountRegisters && entityInfo.Id != null)
            {
                // The registers are of the account the screen opens on, shown as its Account.
                accountRegisters.Account = new UI.Model.Facades.Accounts.UIAccount(((AccountContext)accountRegisters.Context).GetContainerObject((int)entityInfo.Id).Account);
            }
            // A print screen lists by the filter it makes on first reading it, as its filter fields did before its list.
            var advancedFilters = controller.GetType().GetProperties().Where(p => !AdvancedFilters.ContainsValue(viewType) && AdvancedFilters.ContainsKey(p.PropertyType) && p.GetValue(controller) != null).ToList();
            // One whose filter carries the form of its kind (FiltersWithForm) has that form chosen first, as Advanced Filters and Send E-mail choose it: its session prints on the form the list is read with.
            if (FiltersWithForm.ContainsKey(controller.GetType()))
            {
                SalesPurchasesJobs.ChooseForm(controller);
            }
            OpenOnCard(viewType, controller, entityInfo);
            var searchFilter = showsRecord ? null : GiveSearchFilter(controller, entityInfo);
            // The readiness check lists what to put right; a recap lists its journal, none when its transaction posts none (a sale order paid nothing today).
            var list = controller is UI.Controllers.Banking.BankRegisterController bankRegister ? bankRegister.ViewController.DataView
                : controller is UI.Controllers.Payroll.SingleTouchPayrollReadinessCheckController readiness ? (IList)readiness.ReadinessOutputSummaries
                : controller is UI.Controllers.CashTransactions.IRecapTransactionsController recap && entityInfo.Parameters?.Length > 0 ? (recap.JournalList ?? new List<UI.Model.Facades.CashTransactions.UIJournalTransactionFlat>()).ToList() : showsRecord || controller is ActivationController ? null : (ReadProperty("DataList") ?? ReadProperty("DataView") ?? FirstListProperty()) as IList;
            list = list ?? (showsRecord ? null : ViewControllerRows(controller));
            object offeredLines = null;
            // An advanced filters screen edits the filter of the print screen that opened it; the terms screen the sale or purchase that opened it (HandedRecords).
            DataRecord = list == null ? (AdvancedFilters.ContainsValue(viewType) || HandedRecords.Contains(viewType) ? entityInfo.Parameters?.FirstOrDefault() : wizardData?.GetValue(controller) ?? ReadProperty("DataRecord")) as IUIObject : null;
            if (DataRecord != null)
            {
                // The view hands the record it shows back to its controller, which runs its load or create hooks on it.
                controller.GetType().GetMethod("InvokeInjectDataRecord", new[] { typeof(IUIObject) })?.Invoke(controller, new object[] { DataRecord });
                _locked = IsLocked();
            }
            if (controller is UI.Controllers.Payroll.ProcessPayroll.ARLive.ISelectEditEmployeesPayController employeesPay)
            {
                // The pay run's employees step lists the employees' pays as it opens, through its view's interface.
                employeesPay.BuildEmployeePaymentTemplateSummaries();
            }
            if (controller is UI.Controllers.Banking.PrintingChequesAdvancedFiltersController chequeFilters)
            {
                // The cheque filters screen edits the filter the print screen handed it.
                chequeFilters.ChequesFilter = DataRecord as UI.Model.Facades.Banking.UIPrintChequesFilter;
            }
            if (controller is UI.Controllers.Payroll.JobSelectionController jobs && jobs.SelectedLine is UIEmployeePaymentEventFinancialLine jobsLine)
            {
                jobsLine.ShowAllocations(jobs.DataList);
            }
            if (list != null)
            {
                _grid = SettingsLists.Contains(viewType) ? CreateSettingsGrid(list) : CreateGrid(list);
                AddListFigure(_grid);
                if (ReadProperty("IsDisplayOnly") is false)
                {
                    // A list its controller says may be changed (the tax information of a transaction that may) is typed in, though a plain list.
                    TypeInPlace(_grid);
                }
                if (isDialog)
                {
                    _grid.CellDoubleClick += (sender, e) => ChooseItem();
                }
            }
            else if (DataRecord != null)
            {
                Controls.Add(CreateFields(CardPartShown(viewType)));
                // Lines the controller offers beside its record (such as the unpaid super to pay), or else the record's own lines, show under its fields, edited in place.
                var lines = controller.GetType().GetProperties().FirstOrDefault(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>) && typeof(IUIObject).IsAssignableFrom(p.PropertyType.GetGenericArguments()[0]))?.GetValue(controller);
                offeredLines = lines;
                AddListsChoice();
                var ownLines = lines == null ? LinesProperty(DataRecord.GetType()) : null;
                ownLines = ownLines != null && IsBesidePartField(DataRecord, ownLines) ? null : ownLines;
                lines = lines ?? ownLines?.GetValue(DataRecord);
                if (lines != null)
                {
                    _grid = LinesFromRows.ContainsKey(controller.GetType()) ? ShowLinesFromRows() : CreateLinesGrid((IList)lines);
                    RebindOnChange(ownLines);
                }
            }
            else if (controller is UI.Controllers.CommandCentre.CommandCentreController commandCentre)
            {
                Controls.Add(new CommandCentrePanel(commandCentre));
            }
            else if (controller is UI.Controllers.Library.LibraryBrowserController libraryBrowser)
            {
                Controls.Add(new LibraryBrowserPanel(libraryBrowser));
            }
            else if (ScreenPanels.For(controller, alert) is Control screenPanel)
            {
                Controls.Add(screenPanel);
            }
            else
            {
                _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = OwnSetting(controller) ?? controller, HelpVisible = false };
                Controls.Add(_propertyGrid);
                AddLookupChoices();
            }

            if (DataRecord is UI.Model.Facades.Banking.UIBankFeedRule rule)
            {
                // A bank feed rule's conditions on the statement line and its allocation lines, edited in place.
                NameRuleConditions(CreateLinesGrid((IList)rule.BusinessObject.BankFeedRuleConditions));
                _grid = CreateLinesGrid((IList)rule.BusinessObject.BankFeedRuleAllocations);
            }
            if (list != null || DataRecord != null)
            {
                // A list screen's filters reload its list; a record screen's controller settings (such as its number of accounts) only refresh its fields.
                // A setting of the kind the record itself takes (the account list's account type on an account) is the record's field alone.
                var settings = CreateFilters(list != null ? filters : ControllerProperties().Where(p => p.PropertyType.IsEnum && !DataRecord.GetType().GetProperties().Any(r => r.PropertyType == p.PropertyType && r.GetSetMethod() != null)), list != null);
                if (settings.Controls.Count > 0)
                {
                    Controls.Add(settings);
                }
                if (CreateKindChoice(viewType) is Control kind)
                {
                    Controls.Add(kind);
                }
            }

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            AddButton(buttons, "Close", Close);
            if (isDialog && list != null)
            {
                // A dialog of rows to change (the super rates) saves them by its SaveChanges, and closes once it saved.
                var saveRows = controller.GetType().GetMethod("SaveChanges", Type.EmptyTypes);
                AddButton(buttons, "OK", saveRows?.ReturnType == typeof(bool) ? () => Perform(() => DialogResult = (bool)saveRows.Invoke(controller, null) ? DialogResult.OK : DialogResult.None) : (Action)ChooseItem);
            }
            var type = controller.GetType();
            if (type.GetMethod("SaveChanges", new[] { typeof(IEnumerable<IUIObject>) }) != null && DataRecord != null && !IsReadOnly && !Steps.ContainsKey(viewType))
            {
                AddButton(buttons, "Record", () => Perform(Save));
            }
            if (SettingsLists.Contains(viewType) && list != null && !IsReadOnly)
            {
                _settingsRows = list;
                AddButton(buttons, "Record", () => Perform(() => SaveRows(list)));
            }
            // Delete deletes a record, or a row of a list of records that names one.
            if (type.GetMethod("DeleteItem", new[] { typeof(IUIObject) }) != null && !IsReadOnly && !Steps.ContainsKey(viewType) && !CardParts.Any(p => p.View == viewType) && !OwnRecords.ContainsKey(type) && !SettingsLists.Contains(viewType) && HasDeletingService(controller) && (list == null || typeof(IUIObject).IsAssignableFrom(ListBindingHelper.GetListItemType(list)) && RowsNameRecords(type, ListBindingHelper.GetListItemType(list))))
            {
                LockOnRow(AddButton(buttons, "Delete", () => Perform(Delete)), list);
            }
            if (Recaps.ContainsKey(type) || controller is UI.Controllers.Banking.BankRegisterController)
            {
                AddButton(buttons, "Recap", () => Perform(ShowRecap));
            }
            // An electronic payment's lines are the payments it pays, taxed under no code: it offers no Tax.
            if (DataRecord is UI.Model.Facades.Banking.IUITaxInformationList && !HandedRecords.Contains(viewType) && !(controller is UI.Controllers.Banking.PrepareElectronicPaymentsController))
            {
                AddButton(buttons, "Tax", () => Perform(ShowTax));
            }
            if (DataRecord is UI.Model.Interfaces.IUICreditTerms && !HandedRecords.Contains(viewType))
            {
                // The sale's or purchase's credit terms, changed in place.
                AddButton(buttons, "Terms", () => Perform(() => controller.Context.Presenter.ShowUIView(UIViewType.CreditTerms, new EntityInfo(DataRecord.GetType(), null, EditMode.Edit, DataRecord))));
            }
            foreach (var filter in advancedFilters)
            {
                AddButton(buttons, "Advanced Filters", () => Perform(() => ShowAdvancedFilters(filter)));
            }
            if (Schedules.ContainsKey(type) && DataRecord != null && !IsReadOnly)
            {
                AddButton(buttons, "Save as Recurring", () => Perform(SaveAsRecurring));
                AddButton(buttons, "Use Recurring", () => Perform(UseRecurring));
            }
            if (controller is UI.Controllers.RecurringTransactions.RecurringTransactionsController)
            {
                AddButton(buttons, "Create Copy", () => Perform(CreateCopy));
            }
            if (list != null)
            {
                AddListActions(buttons, list, searchFilter);
                AddRegisterEntry(buttons);
            }
            AddStartUsersDataActions(buttons);
            AddTimeBillingActions(buttons, list);
            // What a row offers may be declared on a base class of the screen's own folder (the aged analyses' LaunchTransactionForm).
            // A row's Delete Item may answer a validation code (the purchases register's); a delete refused deletes nothing, and the list is shown again.
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => (m.DeclaringType == type || m.DeclaringType.Namespace == type.Namespace && list != null && TakesItem(m, ListBindingHelper.GetListItemType(list)))
                            && !m.IsSpecialName && (m.ReturnType == typeof(void) || m.Name == "DeleteItem")).OrderByDescending(m => m.Name).ToList();
            methods.RemoveAll(m => ScreenPanels.IsNoButton(controller, m));
            // A read-only screen offers no applying of outstanding amounts (Pay Bill's and Receive Payment's), as it offers no Record, nor working its tax out again.
            // A list screen shows its list as it is after the action (the tax information's rows worked out again).
            foreach (var method in methods.Where(m => m.GetParameters().Length == 0 && m.Name != "Dispose" && !(IsReadOnly && (m.Name == "AutoApplyOutstandingAmounts" || m.Name == "Recalculate"))))
            {
                AddButton(buttons, SplitWords(method.Name), () => Perform(() => { if (HasDateParameter(method)) method.Invoke(controller, null); if (list != null) ShowList(); else RefreshData(); }));
            }
            var itemMethods = list == null ? new List<MethodInfo>() : methods.Where(m => TakesItem(m, ListBindingHelper.GetListItemType(list))).ToList();
            var open = itemMethods.FirstOrDefault(m => m.GetParameters().Length >= 2);
            foreach (var method in itemMethods.Where(m => m.Name != open?.Name))
            {
                // With no row chosen (an empty list) a row's action has nothing to act on and does nothing.
                var button = AddButton(buttons, SplitWords(method.Name), () => Perform(() => { if (SelectedItem != null) InvokeWithItem(method, SelectedItem); }));
                if (method.Name == "DeleteItem")
                {
                    LockOnRow(button, list);
                }
            }
            if (open != null)
            {
                AddButton(buttons, "Open", () => Perform(() => InvokeWithItem(open, SelectedItem)));
                // An open that takes a kind (a bank feed rule's) opens a row as its own kind and offers a New of each kind.
                var kinds = open.GetParameters().Length == 3 ? Enum.GetValues(open.GetParameters()[1].ParameterType).Cast<object>().Distinct() : new object[] { null };
                foreach (var kind in kinds)
                {
                    // A kind is named as first declared (the later names of its value are aliases).
                    AddButton(buttons, kind == null ? "New" : "New " + SplitWords(kind.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).First(f => Equals(f.GetValue(null), kind)).Name), () => Perform(() => InvokeWithItem(open, null, kind)));
                }
                if (!isDialog)
                {
                    _grid.CellDoubleClick += (sender, e) => Perform(() => InvokeWithItem(open, SelectedItem));
                }
            }
            // Else a method that launches the row's own form (an aged invoice, a pay template; of the lines a record's controller offers, an employee's pay of the pay run) is what a double-click on the row does.
            var rowType = ListBindingHelper.GetListItemType(list ?? offeredLines);
            var launch = open == null && !RowScreens.ContainsKey(rowType ?? typeof(void)) ? methods.FirstOrDefault(m => TakesItem(m, rowType) && m.GetParameters().Length == 1 && m.Name.StartsWith("Launch")) : null;
            if (launch != null && !isDialog)
            {
                _grid.CellDoubleClick += (sender, e) => Perform(() => InvokeWithItem(launch, SelectedItem));
            }
            if (open == null && list != null && RowScreens.TryGetValue(ListBindingHelper.GetListItemType(list), out var rowScreen))
            {
                var historicalList = HistoricalLists.TryGetValue(type, out var historical);
                rowScreen = historicalList ? (historical, null) : rowScreen;
                Action openRow = () =>
                {
                    var row = SelectedItem as IUIObject;
                    if (row != null && historicalList && HistoricalListOrders.Contains(row.GetType().GetProperty("Type")?.GetValue(row)))
                    {
                        OpenTransaction((int)row.GetType().GetProperty("Id").GetValue(row));
                    }
                    else if (row != null)
                    {
                        OpenRow(rowScreen.View, row, rowScreen.Parameters);
                    }
                };
                AddButton(buttons, "Open", () => Perform(openRow));
                foreach (var (text, kind) in NewKinds.TryGetValue(ListBindingHelper.GetListItemType(list), out var kinds) ? kinds : new (string, object)[] { (null, null) })
                {
                    AddButton(buttons, text == null ? "New" : "New " + text, () => Perform(() => OpenRow(rowScreen.View, null, null, kind)));
                }
                if (!isDialog)
                {
                    _grid.CellDoubleClick += (sender, e) => Perform(openRow);
                }
            }
            if (list != null)
            {
                AddTransactionOpen(buttons, list, isDialog);
            }
            if (controller is ActivationController activation && entityInfo.Parameters?.FirstOrDefault() is ActivateLaterOptions later)
            {
                AddActivationAnswers(buttons, activation, later);
            }
            if (controller is UI.Controllers.Integration.OutlookSync.OutlookSynchronisationSettingsController outlookSettings)
            {
                // Each setting shown is written back and kept, then the synchronisation opens for the kind of card the settings were opened for.
                AddButton(buttons, "Synchronise", () => Perform(() =>
                {
                    outlookSettings.UserSettings1 = outlookSettings.UserSettings1;
                    outlookSettings.UserSettings2 = outlookSettings.UserSettings2;
                    outlookSettings.UserSettings3 = outlookSettings.UserSettings3;
                    outlookSettings.UserSettings4 = outlookSettings.UserSettings4;
                    if (outlookSettings.SaveSettings())
                    {
                        controller.Context.Presenter.ShowUIView(UIViewType.OutlookSynchronisation, controller.EntInfo);
                    }
                }));
            }
            if (controller is UI.Controllers.Integration.OutlookSync.OutlookSynchronisationWarningController outlookWarning)
            {
                // Past the warning, the synchronisation settings open for the kind of card the warning was opened for.
                AddButton(buttons, "Continue", () => Perform(() => { var args = new ButtonClickedArgs(BaseFormButtons.Save); outlookWarning.OpenSyncView(args, controller.Context.Presenter); if (args.CloseForm) Close(); }));
            }
            if (controller is UI.Controllers.Integration.OutlookSync.OutlookSynchronisationController outlookSync)
            {
                AddButton(buttons, "Synchronise", () => Perform(() => { OutlookSynchronisationRun.Run(outlookSync); RefreshData(); }));
            }
            if (controller is UI.Controllers.LockScreen.LockScreenController lockScreen)
            {
                // The lock screen locks the session as it opens; the windows it hides come back when signing in again succeeds.
                Load += (sender, e) => Perform(() => { lockScreen.LockSession(); lockScreen.HideAllModalsExcept(this); });
            }
            if (controller is UI.Controllers.Upload.UploadLocalCompanyFileController upload)
            {
                upload.UploadCompleted += (sender, e) => Answer(e.Item);
            }
            if (controller is UI.Controllers.Sync.CheckInCompanyFileController checkIn)
            {
                checkIn.CloseDialogRequested += (sender, e) => Answer(new UI.Model.Facades.Sync.CheckInCompanyFileFormResults { Result = e.SyncSuccessful ? DialogResult.OK : DialogResult.Cancel, Exception = e.Exception });
            }
            if (controller is UI.Controllers.Sync.DownloadOnlineCompanyFileController download)
            {
                download.DownloadCompleted += () => Answer(UI.Controllers.Sync.CheckoutFault.Success);
                download.DownloadFailed += fault => Answer(fault);
            }
            if (controller is UI.Controllers.Sync.SyncDownOnlineCompanyFileProgressBarController syncDown)
            {
                // The updating dialog of a check-out syncs the local copy down as it shows, and answers how that ended.
                syncDown.DownloadCompleted += () => Answer(UI.Controllers.Sync.CheckoutFault.Success);
                syncDown.DownloadFailed += fault => Answer(fault);
                Shown += (sender, e) => Perform(() => { if (Modal) syncDown.StartSyncing(); });
            }
            if (controller is UI.Controllers.Payroll.ProcessPayroll.PayEmployeeController pay)
            {
                foreach (var dialog in PayDialogs)
                {
                    AddButton(buttons, SplitWords(dialog.Key.ToString().Substring("PayEmployee".Length)), () => Perform(() =>
                    {
                        if (pay.DataRecord?.Employee == null)
                        {
                            // Each dialog is of the pay of an employee; none is listed yet.
                            _alert.Show(MessageBoxAlertType.Information, "Choose the employee whose pay it is first.", Text);
                            return;
                        }
                        controller.Context.Presenter.ShowUIView(dialog.Key, new EntityInfo(null, null, EditMode.Edit, dialog.Value(pay, SelectedItem as UIEmployeePaymentEventFinancialLine, IsReadOnly)));
                        var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == dialog.Key);
                        if (view != null)
                        {
                            // The pay takes back the split across bank accounts recorded in its dialog; jobs and leave are edited on the line itself.
                            view.FormClosed += (sender, e) => Perform(() => { if (view.DialogResult == DialogResult.OK && view.DataRecord is UIEmployeePaymentEventAllocations split) pay.UpdateEmployeePaymentEventAllocations(split); });
                        }
                    }));
                }
            }
            if (Steps.TryGetValue(viewType, out var steps))
            {
                foreach (var step in steps.Reverse())
                {
                    AddButton(buttons, SplitWords(step.ToString().Substring(step.ToString().IndexOf('_') + 1)), () => Perform(() => ShowStep(steps, step)));
                }
                Shown += (sender, e) => Perform(() => ShowStep(steps, steps[0]));
            }
            if (controller is UI.Controllers.Sales.ISalesControllerBase sale && DataRecord is UI.Model.Interfaces.IUIEnterSales saleRecord && !IsReadOnly)
            {
                AddButton(buttons, "Reimburse", () => Perform(() => Reimburse(sale, saleRecord)));
            }
            if (controller is UI.Controllers.TimeBilling.TimeBillingInvoice.TimeBillingCustomersList)
            {
                // The customer chosen opens on the slips to bill it.
                AddButton(buttons, "Open", () => Perform(() => { if (SelectedItem != null) controller.Context.Presenter.ShowUIView(UIViewType.InvoiceSummaryList, new EntityInfo(null, null, EditMode.None, SelectedItem)); }));
            }
            if (controller is UI.Controllers.InventoryItems.InventoryItemController)
            {
                AddButton(buttons, "Locations", () => Perform(() => controller.Context.Presenter.ShowUIView(UIViewType.ItemLocationSummary, controller.EntInfo)));
            }
            if (controller is UI.Controllers.InventoryItems.CountInventoryController)
            {
                // The rows counted other than on hand open a new inventory adjustment of the differences.
                AddButton(buttons, "Adjust Inventory", () => Perform(() => controller.Context.Presenter.ShowUIView(UIViewType.InventoryAdjustment,
                    new EntityInfo(typeof(UI.Model.Facades.InventoryItems.UICountInventory), null, EditMode.New, list.Cast<UI.Model.Facades.InventoryItems.UICountInventory>().Where(r => r.Difference != 0).ToList()))));
                // Each row's adjustment account is chosen from the accounts, in place of its id.
                AddChoiceColumn(_grid, typeof(UI.Model.Facades.InventoryItems.UICountInventory).GetProperty(nameof(UI.Model.Facades.InventoryItems.UICountInventory.InventoryAdjustmentAccountId)), LookupFor(typeof(UI.Model.Facades.Accounts.UIAccountLookup)));
            }
            if (controller is UI.Controllers.ImportExport.ImportExportController importExport && DataRecord != null)
            {
                // The export takes every field of the kind of record chosen, in their order (the file name starts as that kind's).
                AddButton(buttons, "Match All Export Fields", () => Perform(() =>
                {
                    var fields = importExport.GetAvailableFieldsForExport();
                    importExport.DataRecord.ExportFields.Clear();
                    fields.ToList().ForEach(importExport.DataRecord.ExportFields.Add);
                    RefreshData();
                }));
            }
            if (controller is UI.Controllers.ImportExportForms.ExportFormsController exportForms && DataRecord != null)
            {
                // The forms chosen (selected) in the list are the ones exported.
                _grid.CellStateChanged += (sender, e) => Perform(() =>
                {
                    exportForms.DataRecord.SelectedForms.Clear();
                    _grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow.DataBoundItem).OfType<UI.Model.Facades.CustomForms.UICustomFormSummary>().Distinct().ToList().ForEach(exportForms.DataRecord.SelectedForms.Add);
                });
            }
            if (controller is UI.Controllers.SendToAccountant.SendToAccountantController send && DataRecord != null)
            {
                // The file and the reports are packed where the screen's action keeps them, then sent.
                AddButton(buttons, "Send", () => Perform(() => { send.CompressFiles(send, true); send.CompressReports(send, true); send.PerformAction(new EntityInfo(null, null, EditMode.AddNew, new object[] { null, null, null }), null, send); }));
            }
            if (controller is UI.Controllers.BackupRestore.BackupController || controller is UI.Controllers.BackupRestore.RestoreController || controller is UI.Controllers.OnlineBackupRestore.OnlineBackupController || controller is UI.Controllers.OnlineBackupRestore.OnlineRestoreController)
            {
                Controls.Add(new BackupRestorePanel((UI.Controllers.BackupRestore.IReportProgressController)controller, Perform, _alert));
            }
            if (controller is UI.Controllers.Banking.ReconcileAccountsController reconcile && reconcile.GetFirstBankOrCreditCardAccount(UI.API.Enums.AccountListType.All) != null)
            {
                _grid = ShowReconcile(buttons, reconcile);
            }
            if (controller is UI.Controllers.AccountRegisters.AccountRegistersController registers && entityInfo.Id != null)
            {
                // The account chosen shows its registers: each period of the last and of this financial year.
                Controls.Remove(_propertyGrid);
                _grid = CreateGrid(registers.AccountRegistersFlat.ToList());
            }
            if (controller is UI.Controllers.Accounts.AccountController account && controller.EntInfo?.Mode == EditMode.Edit && (controller.Context.CurrentUser == null || account.UserHasAccessToHistoryTab()))
            {
                // The account's history tab: its registers.
                AddButton(buttons, "History", () => Perform(() => controller.Context.Presenter.ShowUIView(UIViewType.AccountRegisters, new EntityInfo(null, controller.EntInfo.Id, EditMode.Edit))));
            }
            if (controller is UI.Controllers.Banking.PrepareBankDepositController deposit && DataRecord is UI.Model.Facades.Events.UICashReceiptEvent receipt && (!IsReadOnly || deposit.ReadOnlyPrepareBankDeposit != null))
            {
                _grid = ShowDeposits(deposit, receipt);
            }
            if (controller is UI.Controllers.Banking.PrepareElectronicPaymentsController payments && DataRecord is UI.Model.Facades.Events.UICashPaymentEvent payment && payment.IsNew && !IsReadOnly)
            {
                _grid = ShowElectronicPayments(payments, payment);
            }
            if (controller is UI.Controllers.Reporting.ReportBatchesController batches && DataRecord != null)
            {
                _grid = ShowReportBatch(batches);
            }
            if (controller is UI.Controllers.Reporting.ReportBatchesListController batchList)
            {
                AddReportBatchPrint(buttons, batchList);
            }
            if (controller is UI.Controllers.Banking.BankFeeds.BankFeedsMatchTransactionController feeds)
            {
                AddFeedAccountChoice(feeds);
                AddButton(buttons, "Approve", () => Perform(() => ApproveFeedLine(feeds)));
            }
            if (controller is UI.Controllers.Banking.UnmatchedStatementTransactionsController unmatched)
            {
                AddButton(buttons, "Match Transaction", () => Perform(() => MatchStatementLine(unmatched)));
            }
            Action<Action> performAndRefresh = action => Perform(() => { action(); RefreshData(); });
            SalesPurchasesJobs.AddButtons(this, (text, action) => AddButton(buttons, text, () => performAndRefresh(action)), performAndRefresh, _alert);
            if (controller is UI.Controllers.Banking.MatchTransactionController)
            {
                AddButton(buttons, "Match", () => { Answer(SelectedItem); Close(); });
            }
            AddPayrollButtons(buttons);
            AddOnlineButtons(buttons);
            AddLedgerButtons(buttons);
            JoinControllerHooks();
            AddScreenJoins(buttons);
            AddReversal(buttons);
            JoinAccountType();
            Controls.Add(buttons);
            _openedUnchanged = DataRecord?.IsDirty == false;
        }

        /// <summary>
        /// The reconciliation shows its header (account, statement date and statement balance, entered here)
        /// over the account's lines to the statement date, ticked in place; a change of account or date keeps
        /// the ticks and lists the lines anew, as do reconciling, undoing, adjustments and a statement.
        /// </summary>
        private DataGridView ShowReconcile(FlowLayoutPanel buttons, UI.Controllers.Banking.ReconcileAccountsController reconcile)
        {
            Controls.Remove(_propertyGrid);
            reconcile.CalculateReconcileAccountHeader(true, null);
            var header = reconcile.ReconcileAccountHeader;
            header.BankStatementDate = header.BankStatementDate ?? Utilities.DateUtility.TodayForClient();
            reconcile.DataList = reconcile.DataList ?? new UI.Model.Facades.Banking.UIReconcileTransactionJournalLineSummaryList();
            RefreshReconcile();
            reconcile.OnWarningsConfirmation += args => args.Proceed = _alert.Show(MessageBoxAlertType.Question, string.Join(Environment.NewLine, args.Warnings.Select(w => w.Message)), Text, MessageBoxAlertButtons.YesNo) == DialogResult.Yes;
            ((UI.Model.Facades.Base.UIObject)header).ModelPropertyChanged += (sender, e) => { if (e.PropertyName == nameof(header.CanReconcile)) Perform(RefreshReconcile); };
            var fields = CreateFields(header);
            Controls.Add(fields);
            foreach (var choice in fields.Controls[0].Controls.OfType<ComboBox>())
            {
                choice.SelectedIndexChanged += (sender, e) => Perform(RefreshReconcile);
            }
            var grid = CreateGrid(reconcile.DataList);
            grid.Dock = DockStyle.Bottom;
            grid.CurrentCellDirtyStateChanged += (sender, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            FormClosed += (sender, e) => Perform(reconcile.UpdateJournalLinesClearStatus);
            AddButton(buttons, "Calculate", () => Perform(() => { reconcile.CalculateReconcileAccountHeader(false, header.NewStatementBalance); RefreshData(); }));
            AddButton(buttons, "Reconcile", () => Perform(() => { reconcile.Reconcile(header.BankStatementDate.Value); RefreshReconcile(); }));
            AddButton(buttons, "Undo Reconciliation", () => Perform(() =>
            {
                // The lines taken back are listed anew unticked, and kept uncleared, by the controller's refresh that unticks all.
                reconcile.UndoReconciliation(header.Account);
                reconcile.ResetContainer();
                reconcile.DataListRefresh(true, header.Account, header.BankStatementDate, null);
                RefreshReconcile();
            }));
            AddButton(buttons, "Bank Adjustments", () => Perform(() => ShowThenRefresh(UIViewType.BankingAndDepositAdjustment, new EntityInfo(new object[] { UIViewType.Reconcile, header }))));
            AddButton(buttons, "Get Statement", () => Perform(() =>
            {
                using (var dialog = new OpenFileDialog { Filter = "Bank statements (*.qif)|*.qif|All files (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        GetStatement(dialog.FileName);
                    }
                }
            }));
            return grid;
        }

        /// <summary>
        /// The undeposited payments, listed under the deposit (in place of its lines and their buttons) to be ticked: a row ticked goes into the
        /// deposit as the controller puts in a row ticked before, a row unticked leaves it, and the deposit's amount is the total ticked.
        /// A recorded deposit, opened to view, and its reversal list the payments it deposited, as the controller shows them (ReadOnlyPrepareBankDeposit).
        /// </summary>
        private DataGridView ShowDeposits(UI.Controllers.Banking.PrepareBankDepositController deposit, UI.Model.Facades.Events.UICashReceiptEvent receipt)
        {
            var recorded = deposit.ReadOnlyPrepareBankDeposit?.SelectedLineItems;
            deposit.ViewController.UseWorker = false;
            var rows = recorded == null ? deposit.ViewController.DataView : null;
            if (rows != null)
            {
                rows.ListChanged += (sender, e) =>
                {
                    if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged && e.PropertyDescriptor?.Name == nameof(UI.Model.Facades.Banking.UIPrepareBankDepositSummary.DepositCheckState) && rows[e.NewIndex] is UI.Model.Facades.Banking.UIPrepareBankDepositSummary row)
                    {
                        Perform(() =>
                        {
                            if (row.DepositCheckState)
                            {
                                receipt.Lines.Add(row.LinkedCashReceiptLine);
                            }
                            else
                            {
                                receipt.Lines.Remove(row.LinkedCashReceiptLine);
                            }
                            receipt.ReceivedAmount = rows.Cast<UI.Model.Facades.Banking.UIPrepareBankDepositSummary>().Where(r => r.DepositCheckState).Sum(r => r.Amount);
                            RefreshData();
                        });
                    }
                };
            }
            Controls.Remove(_grid);
            Controls.Remove(Controls.OfType<FlowLayoutPanel>().FirstOrDefault(p => p.Controls.OfType<Button>().Any(b => b.Text == "Add Line")));
            var grid = CreateGrid(recorded ?? (IList)rows);
            grid.Dock = DockStyle.Bottom;
            grid.CurrentCellDirtyStateChanged += (sender, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            return grid;
        }

        /// <summary>The ticks are kept, the account's lines to the statement date listed anew and the balances worked out.</summary>
        private void RefreshReconcile()
        {
            var reconcile = (UI.Controllers.Banking.ReconcileAccountsController)Controller;
            reconcile.UpdateJournalLinesClearStatus();
            reconcile.ResetContainer();
            reconcile.DataListRefresh(false, reconcile.ReconcileAccountHeader.Account, reconcile.ReconcileAccountHeader.BankStatementDate, null);
            reconcile.CalculateReconcileAccountHeader(false, null);
            RefreshData();
        }

        /// <summary>The reconciliation's statement file clears the lines it matches; the lines it could not match are listed to be matched by hand.</summary>
        public void GetStatement(string fileName)
        {
            var reconcile = (UI.Controllers.Banking.ReconcileAccountsController)Controller;
            IEnumerable<API.Services.Banking.IStatementImportResult> results = null;
            var lines = reconcile.ImportStatement(fileName, ref results).ToList();
            RefreshReconcile();
            var header = reconcile.ReconcileAccountHeader;
            ShowThenRefresh(UIViewType.UnmatchedStatementTransactions, new EntityInfo(null, null, EditMode.None, header.Account, lines, header.LastReconciledDate, null, reconcile.IsShowConnectBankFeed));
        }

        /// <summary>Opens a screen on the reconciliation; once it closes, the reconciliation lists its lines anew. The reconciliation closed closes it too.</summary>
        private void ShowThenRefresh(UIViewType viewType, EntityInfo entityInfo)
        {
            Controller.Context.Presenter.ShowUIView(viewType, entityInfo);
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == viewType);
            if (view != null)
            {
                FormClosedEventHandler refresh = (sender, e) => Perform(RefreshReconcile);
                view.FormClosed += refresh;
                FormClosed += (sender, e) => { view.FormClosed -= refresh; if (!view.IsDisposed) view.Close(); };
            }
        }

        /// <summary>
        /// The tax of the record's lines, listed per tax code with its total. A journal's tax, changed there while the journal may be, is spread over its lines
        /// as that screen closes (ApplyNewTaxRates), to be recorded with it; other transactions work their tax out at the codes' rates as they are recorded, so show it only.
        /// </summary>
        private void ShowTax()
        {
            Controller.Context.Presenter.ShowUIView(UIViewType.TaxInformation, new EntityInfo(DataRecord.GetType(), null, EditMode.None, DataRecord, IsReadOnly || !(DataRecord is UI.Model.Facades.Accounts.UIGeneralAccountingEvent)));
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.TaxInformation);
            if (view?.Controller is UI.Controllers.Banking.TaxInformationController tax)
            {
                view.FormClosing += (sender, e) => Perform(() => { tax.ApplyNewTaxRates(); if (!IsDisposed) RefreshData(); });
            }
        }

        /// <summary>
        /// The sale's customer reimburses the expenses spent on its jobs: those ticked on the reimburse screen
        /// become lines of the sale, and are kept as reimbursed, when that screen closes. While none of the
        /// customer's jobs tracks reimbursements, the jobs to track are chosen first.
        /// </summary>
        private void Reimburse(UI.Controllers.Sales.ISalesControllerBase sale, UI.Model.Interfaces.IUIEnterSales record)
        {
            var state = record.Card == null ? UI.Controllers.Sales.ReimburseState.NoJobs : sale.GetReimburseState(record.Card.Id);
            if (state == UI.Controllers.Sales.ReimburseState.NoJobs)
            {
                _alert.Show(MessageBoxAlertType.Information, "The sale's customer has no jobs to reimburse.", Text);
                return;
            }
            var viewType = state == UI.Controllers.Sales.ReimburseState.CanReimburse ? UIViewType.CustomerReimburse : UIViewType.JobReimburse;
            Controller.Context.Presenter.ShowUIView(viewType, new EntityInfo(null, record.Card.Id, EditMode.Edit));
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == viewType);
            if (view?.Controller is UI.Controllers.Reimburse.CustomerReimburseController reimburse)
            {
                // Taken back as the screen closes, while its controller still holds the list.
                view.FormClosing += (sender, e) => Perform(() =>
                {
                    var ticked = reimburse.DataList.Where(r => r.Checked).ToList();
                    ticked.ForEach(sale.AddReimbursementLine);
                    reimburse.SaveChanges(ticked);
                    // The grid binds the lines anew, as Add Line does, so its columns are those of the lines now in it.
                    _grid.DataSource = null;
                    _grid.DataSource = MixedLines.Of((IList)LinesProperty(record.GetType()).GetValue(record));
                    RefreshData();
                });
            }
            else if (view?.Controller is UI.Controllers.Reimburse.JobReimburseController jobs)
            {
                // The jobs ticked are kept as the screen closes.
                view.FormClosing += (sender, e) => Perform(() =>
                {
                    jobs.PerformSave = true;
                    jobs.SaveChanges(jobs.DataList.Where(j => j.Checked).ToList());
                });
            }
        }

        /// <summary>Opens a step of the screen's job; once it is recorded, the next step opens.</summary>
        private void ShowStep(UIViewType[] steps, UIViewType step)
        {
            Controller.Context.Presenter.ShowUIView(step, EntityInfo.Empty);
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == step);
            var next = Array.IndexOf(steps, step) + 1;
            if (view != null && next < steps.Length)
            {
                view.FormClosed += (sender, e) => { if (view.DialogResult == DialogResult.OK && !IsDisposed) Perform(() => ShowStep(steps, steps[next])); };
            }
        }

        /// <summary>The feed line chosen is approved: matched to the transaction it was matched with, or, proposed by a rule, turned into the rule's transaction.</summary>
        private void ApproveFeedLine(UI.Controllers.Banking.BankFeeds.BankFeedsMatchTransactionController feeds)
        {
            if (SelectedItem is UI.Model.Facades.Banking.UIBankFeedStatementLine line && (line.MatchStatus == API.BankFeeds.MatchStatus.Approved || line.IsTransactionRuleMatch))
            {
                Exception failure = null;
                feeds.ApproveTransaction(feeds.BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id, new[] { line }, line.MatchedBankFeedRuleId != null ? API.BankFeeds.BankFeedMatchingType.TransactionRuleApprove : API.BankFeeds.BankFeedMatchingType.MatchApprove, a => a(), e => failure = e, () => { });
                if (failure != null)
                {
                    throw failure;
                }
                RefreshData();
            }
        }

        /// <summary>The statement line chosen is matched on the match screen to a transaction dated up to it, which is cleared; the line leaves the list.</summary>
        private void MatchStatementLine(UI.Controllers.Banking.UnmatchedStatementTransactionsController unmatched)
        {
            if (!(SelectedItem is UI.Model.Facades.Banking.UIBankStatementLine line))
            {
                return;
            }
            unmatched.SessionStore.SetDateTime(UI.Controllers.Base.StoreKeys.UnmodifiedStatementLineTransactionDate, line.Date);
            Controller.Context.Presenter.ShowUIView(UIViewType.MatchTransaction, new EntityInfo(null, null, EditMode.None, unmatched.Account, line, null));
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == UIViewType.MatchTransaction);
            if (view != null)
            {
                view.FormClosed += (sender, e) => Perform(() =>
                {
                    if (view.Result is UI.Model.Facades.CashTransactions.UIJournalTransactionLine chosen && unmatched.ClearForReconciliation(chosen))
                    {
                        unmatched.MatchBankStatementLine(line);
                        _grid.DataSource = unmatched.BankStatementLinesUnMatchedList;
                    }
                });
            }
        }

        /// <summary>
        /// The activation wizard answers how it was left: activated, put off, or, once no time is
        /// left, the file made read-only; closed otherwise, it answers Cancel.
        /// </summary>
        private void AddActivationAnswers(FlowLayoutPanel buttons, ActivationController activation, ActivateLaterOptions later)
        {
            ConfirmOnClose = false;
            if (later == ActivateLaterOptions.ReadOnlyOnly)
            {
                AddButton(buttons, "Open Read-Only", () => Perform(() => { activation.MarkAsReadOnly(); Answer(ActivationOptions.ActivateLater); }));
            }
            else if (later == ActivateLaterOptions.ActivateLaterOnly)
            {
                AddButton(buttons, "Activate Later", () => Answer(ActivationOptions.ActivateLater));
            }
            activation.ActivationCompleted += (sender, e) => Answer(activation.DataRecord.ActivationOption);
            activation.ActivationFailed += (sender, e) =>
            {
                _alert.Show(MessageBoxAlertType.Error, activation.GetErrorMessageInfo(e.Exception).ErrorMessage ?? e.Exception.Message, Text);
                e.Handled = true;
            };
        }

        private void Answer(object result)
        {
            Result = result;
            ConfirmOnClose = false;
            DialogResult = DialogResult.OK;
        }

        public UIViewType ViewType { get; }

        public IController Controller { get; }

        public IUIObject DataRecord { get; }

        /// <summary>The list item the user is on.</summary>
        public object SelectedItem => _grid?.CurrentRow?.DataBoundItem;

        /// <summary>What a dialog answers when its screen chose something itself.</summary>
        public object Result { get; set; }

        /// <summary>False once the presenter asked screens to close without asking to save.</summary>
        public bool ConfirmOnClose { get; set; } = true;

        /// <summary>A screen of a file open read-only, of a locked record, or opened display only (the tax information of a transaction that can't change) changes nothing.</summary>
        private bool IsReadOnly => Controller.Context == null || Controller.Context.IsReadOnly || _locked || ReadProperty("IsDisplayOnly") is true;

        /// <summary>A property of the screen's own model, not of the model base classes (context, dirty state and the like).</summary>
        private static bool IsModelProperty(PropertyInfo property)
        {
            return property.DeclaringType.Namespace != typeof(UIObject<>).Namespace;
        }

        /// <summary>A grid of the list, showing the columns of the list items' own model.</summary>
        private DataGridView CreateGrid(IList list)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = SharedRows.Of(list), ReadOnly = IsReadOnly, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            var itemType = ListBindingHelper.GetListItemType(list);
            grid.DataBindingComplete += (sender, e) =>
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    var property = itemType.GetProperties().FirstOrDefault(p => p.Name == column.DataPropertyName);
                    column.Visible = property == null || IsModelProperty(property) && !IsNestedModel(property.PropertyType) && !IsHeldFacade(property) && !ShowsTypeName(property.PropertyType);
                    // A row's tick that can be set (the employees linked, the exemptions) is ticked in the grid.
                    column.ReadOnly = property?.PropertyType == typeof(bool) && property.GetSetMethod() != null ? grid.ReadOnly : column.ReadOnly;
                }
            };
            grid.CurrentCellDirtyStateChanged += (sender, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // A kind reads as it is first named (a supplier, not Vendor); a record a lookup offers (an invoice's customer, a payment's account) as its drop-down shows it.
            grid.CellFormatting += (sender, e) =>
            {
                if (e.Value is Enum kind) e.Value = KindName(kind);
                else if (e.Value is IUIObject row) e.Value = new Choice((LookupFor(row.GetType())?.DataList as IEnumerable)?.Cast<IUIObject>().FirstOrDefault(r => r.GetIdentity() == row.GetIdentity()) ?? row).ToString();
            };
            AddPartColumns(grid, itemType);
            Controls.Add(grid);
            return grid;
        }

        /// <summary>Rows of a plain list (not a binding list, such as a payment's bills) bind read-only; a row's value that can be set is typed in all the same.</summary>
        private static void TypeInPlace(DataGridView grid)
        {
            grid.DataBindingComplete += (sender, e) =>
            {
                var properties = ListBindingHelper.GetListItemProperties(grid.DataSource);
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    column.ReadOnly = properties.Find(column.DataPropertyName, false)?.IsReadOnly ?? column.ReadOnly;
                }
            };
        }

        /// <summary>The record's lines: its Lines, or else its first list of UI model lines, or else its rows of a plain class.</summary>
        private static PropertyInfo LinesProperty(Type recordType)
        {
            var lists = recordType.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && IsModelProperty(p) && p.PropertyType.GetInterfaces().Concat(new[] { p.PropertyType })
                .Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>) && (typeof(IUIObject).IsAssignableFrom(i.GetGenericArguments()[0]) || i.GetGenericArguments()[0].IsInterface && i.GetGenericArguments()[0].Name.StartsWith("IUI")))).ToList();
            return lists.FirstOrDefault(p => p.Name == "Lines") ?? lists.FirstOrDefault() ?? (PlainLines.TryGetValue(recordType, out var plain) ? recordType.GetProperty(plain) : null);
        }

        /// <summary>
        /// A grid of lines under the record's fields, edited in place, with buttons that add a line
        /// (the list's AddNew) and delete the line chosen where the list allows; a line's
        /// lookup-typed column is a drop-down of the lookup's rows.
        /// </summary>
        private DataGridView CreateLinesGrid(IList lines)
        {
            // Lines added in the grid read the file as the record's lines do.
            (lines as IUIModelList)?.SetContext(Controller.Context);
            var grid = CreateGrid(MixedLines.Of(lines));
            var bindingList = lines as System.ComponentModel.IBindingList;
            grid.Dock = DockStyle.Bottom;
            grid.AllowUserToDeleteRows = !IsReadOnly && bindingList?.AllowRemove == true;
            grid.CurrentCellDirtyStateChanged += (sender, e) => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            TypeInPlace(grid);
            // A sale or purchase adds a line its own way (AddNewLine of its first, regular, kind of line); other lines are added through their list
            // where it makes whole lines: its own AddNewCore, or rows that make what is under them (a calendar's notes). The rows there are
            // (the super to pay, the employees' pays) are listed only: a row made for them would have nothing under it.
            var addNewLine = Controller.GetType().GetMethods().FirstOrDefault(m => m.Name == "AddNewLine" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsEnum);
            var addNewCore = lines.GetType().GetMethod("AddNewCore", BindingFlags.NonPublic | BindingFlags.Instance)?.DeclaringType;
            var makesLines = bindingList?.AllowNew == true && (addNewCore?.IsGenericType != true || addNewCore.GetGenericTypeDefinition() != typeof(System.ComponentModel.BindingList<>)
                || (Activator.CreateInstance(ListBindingHelper.GetListItemType(lines)) as IUIObject)?.BusinessObject != null);
            var addLine = addNewLine != null ? () => addNewLine.Invoke(Controller, new[] { Activator.CreateInstance(addNewLine.GetParameters()[0].ParameterType) })
                : makesLines ? bindingList.AddNew : (Func<object>)null;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            if (!IsReadOnly && addLine != null)
            {
                AddButton(buttons, "Add Line", () => Perform(() =>
                {
                    var index = lines.IndexOf(addLine());
                    (lines as System.ComponentModel.ICancelAddNew)?.EndNew(index);
                    // The grid binds the lines anew, so its columns are those of the lines now in it.
                    grid.DataSource = null;
                    grid.DataSource = MixedLines.Of(lines);
                    if (index >= 0)
                    {
                        grid.CurrentCell = grid.Rows[index].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                    }
                }));
            }
            if (grid.AllowUserToDeleteRows)
            {
                AddButton(buttons, "Delete Line", () => Perform(() => { lines.Remove(grid.CurrentRow?.DataBoundItem); grid.DataSource = MixedLines.Of(lines); }));
            }
            if (buttons.Controls.Count > 0)
            {
                Controls.Add(buttons);
            }
            AddChoiceColumns(grid, ListBindingHelper.GetListItemType(lines));
            return grid;
        }

        /// <summary>Each lookup-typed column of the rows (an account, tax code, job or item) a drop-down of the lookup's rows.</summary>
        private void AddChoiceColumns(DataGridView grid, Type rowsType)
        {
            foreach (var property in rowsType.GetProperties().Where(p => p.GetSetMethod() != null && IsModelProperty(p)))
            {
                var rowType = LookupRowType(property);
                if (rowType != null && LookupFor(rowType) != null)
                {
                    AddChoiceColumn(grid, property, LookupFor(rowType));
                }
            }
        }

        /// <summary>A record that lists its lines afresh (a payment's bills, once its supplier is chosen) shows the new list.</summary>
        private void RebindOnChange(PropertyInfo linesProperty)
        {
            if (linesProperty != null && DataRecord is System.ComponentModel.INotifyPropertyChanged record)
            {
                record.PropertyChanged += (sender, e) => { if (e.PropertyName == linesProperty.Name && linesProperty.GetValue(DataRecord) != _grid.DataSource) _grid.DataSource = linesProperty.GetValue(DataRecord); };
            }
        }

        /// <summary>The lookup row type a line's property is chosen from: its facade type, or, for an id (AccountId, AccountID, LinkedAccountId) without a settable facade beside it, the rows of the lookup of records of that name.</summary>
        private static Type LookupRowType(PropertyInfo property)
        {
            if (typeof(IUIObject).IsAssignableFrom(property.PropertyType))
            {
                return property.PropertyType;
            }
            var name = Regex.Replace(property.Name, "I[dD]$", "");
            var isId = name != property.Name && (Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) == typeof(int) && property.ReflectedType.GetProperties().All(p => p.Name != name || p.GetSetMethod() == null);
            // An id named for its use (LinkedAccountId, CalculationBasisPayrollCategoryId) is of the records its name ends with, the longest such.
            IdRecords.TryGetValue(property.Name, out var record);
            return isId ? LookupControllers.Value.Select(LookupArguments).Where(a => a[3] == record || ("I" + name).EndsWith(a[3].Name.Substring(1)))
                .OrderByDescending(a => a[3] == record).ThenByDescending(a => a[3].Name.Length).FirstOrDefault()?[2] : null;
        }

        /// <summary>
        /// A drop-down column of the rows the lookup offers in place of the line's own column; a choice
        /// sets the line's property to the row's record (or its id), as the record's drop-downs do.
        /// </summary>
        private void AddChoiceColumn(DataGridView grid, PropertyInfo property, IBaseLookupController lookup)
        {
            var choices = ((IEnumerable)lookup.DataList).Cast<IUIObject>().Select(r => new Choice(r)).ToList();
            var column = new DataGridViewComboBoxColumn { Name = property.Name, HeaderText = SplitWords(Regex.Replace(property.Name, "Id$", "")), ReadOnly = IsReadOnly };
            column.Items.AddRange(choices.Select(c => (object)c.ToString()).ToArray());
            grid.Columns.Add(column);
            Func<object, int?> chosen = line => property.GetValue(line) as int? ?? (property.GetValue(line) as IUIObject)?.GetIdentity();
            grid.DataBindingComplete += (sender, e) =>
            {
                foreach (DataGridViewColumn own in grid.Columns)
                {
                    // The id's own column, and the facade beside it that the choice shows, give way to the choice.
                    own.Visible &= own.DataPropertyName != property.Name && own.DataPropertyName != Regex.Replace(property.Name, "I[dD]$", "");
                }
                foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(r => r.DataBoundItem != null))
                {
                    row.Cells[column.Index].Value = choices.FirstOrDefault(c => c.Row.GetIdentity() == chosen(row.DataBoundItem))?.ToString();
                }
            };
            // A row the list adds once bound (a stored slip, read anew for the card chosen) shows the choice it holds.
            grid.CellFormatting += (sender, e) =>
            {
                if (e.ColumnIndex == column.Index && e.RowIndex >= 0 && e.Value == null && grid.Rows[e.RowIndex].DataBoundItem is object line)
                {
                    e.Value = choices.FirstOrDefault(c => c.Row.GetIdentity() == chosen(line))?.ToString();
                }
            };
            grid.CellValueChanged += (sender, e) =>
            {
                var line = e.RowIndex >= 0 && e.ColumnIndex == column.Index ? grid.Rows[e.RowIndex].DataBoundItem : null;
                var row = line == null ? null : choices.FirstOrDefault(c => c.ToString() == grid.Rows[e.RowIndex].Cells[column.Index].Value as string)?.Row;
                if (row != null && row.GetIdentity() != chosen(line))
                {
                    Perform(() => property.SetValue(line, property.PropertyType == typeof(int) || property.PropertyType == typeof(int?) ? row.GetIdentity() : ValueOf(row, property.PropertyType)));
                }
            };
        }

        /// <summary>A labelled field bound to each plain property of the record, read-only where it cannot be set.</summary>
        private Control CreateFields(object record)
        {
            var scroller = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            scroller.Controls.Add(CreateFieldTable(record, 0));
            return scroller;
        }

        /// <summary>
        /// The record's fields (or those of the interface it is held as); a nested model object (such as a pay's bank account) shows its own fields in a group, two levels down at most,
        /// as do criteria held as an interface (the export's journal criteria: the interface's fields).
        /// </summary>
        private TableLayoutPanel CreateFieldTable(object record, int depth, Type shown = null)
        {
            var panel = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            foreach (var property in (shown == null ? record.GetType().GetProperties() : shown.GetInterfaces().Concat(new[] { shown }).SelectMany(i => i.GetProperties())).Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && IsModelProperty(p) && !IsRecordText(record, p) && !IsBesidePartField(record, p) && !IsRegisterAccount(record, p)))
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                Control field;
                string boundProperty;
                if (type == typeof(bool))
                {
                    field = new CheckBox();
                    boundProperty = "Checked";
                }
                else if (type.IsEnum && property.GetSetMethod() == null && record == DataRecord && ControllerProperties().Any(p => p.PropertyType == type))
                {
                    // A kind of the record that a setting of its screen chooses (the pay liabilities' kind) is shown by that setting alone.
                    continue;
                }
                else if (type.IsEnum)
                {
                    var values = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                    // Its values are there before its binding shows the record's; those its controller lists by the record (PAYG's frequencies by the GST reporting) are listed anew as it redraws.
                    values.Tag = (Action)(() => ListKindsOf(values, type, property.Name));
                    ListKindsOf(values, type, property.Name);
                    ShowKindNames(values, KindTexts(type, property.Name)?.GroupBy(k => k.Key).ToDictionary(k => k.Key, k => k.First().Value));
                    field = values;
                    boundProperty = "SelectedItem";
                }
                else if (type == typeof(DateTime))
                {
                    var picker = new DateTimePicker { Format = DateTimePickerFormat.Short };
                    // A controller that rebuilds its lines only once told the dates changed (DateChanged) is told of the user's change before the record hears it.
                    var dateChanged = Controller.GetType().GetProperty("DateChanged", typeof(bool));
                    if (dateChanged?.GetSetMethod() != null)
                    {
                        picker.ValueChanged += (sender, e) => { if (!Equals(picker.Value, property.GetValue(record))) dateChanged.SetValue(Controller, true); };
                    }
                    if (type != property.PropertyType)
                    {
                        // A date that may be none shows a tick, clear while the record holds none: ticking gives the record the date shown, clearing it none (Mono tells no change of the tick but the click).
                        picker.ShowCheckBox = true;
                        picker.MouseUp += (sender, e) => { if (picker.Checked != (property.GetValue(record) != null)) Perform(picker.DataBindings[0].WriteValue); };
                    }
                    field = picker;
                    boundProperty = "Value";
                }
                else if (property.GetSetMethod() != null && ChoicesFor(property) is IEnumerable rows)
                {
                    panel.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                    panel.Controls.Add(CreateChoice(record, property, rows));
                    continue;
                }
                else if (property.Name.EndsWith("Id") && record.GetType().GetProperties().FirstOrDefault(p => p.Name == property.Name.Substring(0, property.Name.Length - 2)) is PropertyInfo chosenBy && chosenBy.GetSetMethod() != null && ChoicesFor(chosenBy) != null)
                {
                    // An id beside the record it chooses (a payment method's) is chosen by that record's drop-down alone.
                    continue;
                }
                else if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                {
                    field = new TextBox { Width = 300 };
                    boundProperty = "Text";
                }
                else if (depth < 2 && (IsNestedModel(type) || IsHeldFacade(property) && property.GetValue(record) is IUIObject part && record is IUIObject owner && ReferenceEquals(part.GetBusinessObject(), owner.GetBusinessObject()) || type.IsInterface && property.GetValue(record) is IUIObject held && IsNestedModel(held.GetType())) && HasEditableFields(property.GetValue(record)))
                {
                    var group = new GroupBox { Text = SplitWords(property.Name), AutoSize = true, Dock = DockStyle.Fill };
                    group.Controls.Add(CreateFieldTable(property.GetValue(record), depth + 1));
                    panel.Controls.Add(group);
                    panel.SetColumnSpan(group, 2);
                    continue;
                }
                else if (depth < 2 && type.IsInterface && property.GetValue(record) is System.ComponentModel.INotifyPropertyChanged criteria && !(criteria is IUIObject) && CreateFieldTable(criteria, depth + 1, type) is TableLayoutPanel fields && fields.Controls.Count > 0)
                {
                    var group = new GroupBox { Text = SplitWords(property.Name), AutoSize = true, Dock = DockStyle.Fill };
                    group.Controls.Add(fields);
                    panel.Controls.Add(group);
                    panel.SetColumnSpan(group, 2);
                    continue;
                }
                else
                {
                    continue;
                }
                field.Enabled = property.CanWrite && property.GetSetMethod() != null && !IsReadOnly;
                field.DataBindings.Add(boundProperty, record, property.Name, true, DataSourceUpdateMode.OnPropertyChanged);
                if (type == typeof(string))
                {
                    // A box left empty over a field that holds nothing leaves it nothing (null, which the code reads as not yet given), as a payment number cleared for a new account.
                    field.DataBindings[0].Parse += (sender, e) => { if ("".Equals(e.Value) && property.GetValue(record) == null) e.Value = null; };
                }
                if (record == DataRecord && (property.Name == "EventId" || property.Name == "Reference" || property.Name == "InventoryJournalNo") && Controller.GetType().GetProperty("EventIdRead") is PropertyInfo predicted)
                {
                    // A record without a number (its EventId, a transfer's Reference, an inventory journal's InventoryJournalNo) shows the one its screen predicts (the account's next), which the file gives it on saving unless another is typed.
                    field.DataBindings[0].Format += (sender, e) => { if (e.Value == null) e.Value = predicted.GetValue(Controller); };
                    field.DataBindings[0].Parse += (sender, e) => { if (Equals(e.Value, predicted.GetValue(Controller)) && property.GetValue(record) == null) e.Value = null; };
                }
                if (field is DateTimePicker date && date.ShowCheckBox)
                {
                    field.DataBindings[0].Format += (sender, e) => { date.Checked = e.Value != null; e.Value = e.Value ?? date.Value; };
                    field.DataBindings[0].Parse += (sender, e) => { if (!date.Checked) e.Value = null; };
                }
                if (field is ComboBox choice)
                {
                    // A drop-down tells its binding of no change of its SelectedItem, so the value the user chooses is written to the record as it is chosen, or set by the screen's code (ChoiceSteps).
                    var step = record == DataRecord ? ChoiceSteps.FirstOrDefault(s => s.Screen.IsInstanceOfType(Controller) && s.Field == property.Name).Step : null;
                    choice.SelectionChangeCommitted += (sender, e) => Perform(step == null ? choice.DataBindings[0].WriteValue : (Action)(() => { Controller.GetType().GetMethod(step).Invoke(Controller, new[] { choice.SelectedItem, true }); RefreshData(); }));
                }
                panel.Controls.Add(new Label { Text = SplitWords(property.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(field);
            }
            RedrawOnChange(record);
            return panel;
        }

        /// <summary>A filter's fields in a group sized by them, placed in its frame (a table docked in a group sized by its content has no width).</summary>
        private GroupBox CreateFieldGroup(string name, object filter)
        {
            var group = new GroupBox { Text = SplitWords(name), AutoSize = true };
            var fields = CreateFieldTable(filter, 1);
            fields.Dock = DockStyle.None;
            fields.Location = group.DisplayRectangle.Location;
            group.Controls.Add(fields);
            return group;
        }

        /// <summary>A model object of its own, not a lookup's row or a list: a facade (one held as an interface, such as the preferences' company preferences, by the facade it is), or a value object such as bank details.</summary>
        private bool IsNestedModel(Type type)
        {
            return !typeof(IEnumerable).IsAssignableFrom(type) && (typeof(IUIObject).IsAssignableFrom(type) ? LookupFor(type) == null : type.Namespace == typeof(API.ValueObjects.IBankingDetails).Namespace);
        }

        /// <summary>A facade the record holds with no setter, which no lookup's row replaces: a grid shows no column of it, and one made over the record's own business object (an account's banking details) is a part of the record.</summary>
        private static bool IsHeldFacade(PropertyInfo property)
        {
            return property.GetSetMethod() == null && typeof(IUIObject).IsAssignableFrom(property.PropertyType);
        }

        /// <summary>An object other than a facade that shows as no more than its type's name (a register row the row's own columns show the figures of), or nothing: a collection (a card's tags), one known by an interface alone (its payment history).</summary>
        private static bool ShowsTypeName(Type type)
        {
            return type != typeof(string) && (typeof(IEnumerable).IsAssignableFrom(type) || !typeof(IUIObject).IsAssignableFrom(type) && (type.IsInterface || type.IsClass && type.GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object)));
        }

        /// <summary>An object with a plain field the user can set (a bool, enum, date, number or text).</summary>
        private static bool HasEditableFields(object value)
        {
            return value != null && value.GetType().GetProperties().Any(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && IsModelProperty(p) && IsPlain(Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
        }

        private static bool IsPlain(Type type)
        {
            return type.IsEnum || type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }

        /// <summary>The values the screen's controller holds for the user to set: its own public settable properties.</summary>
        private IEnumerable<PropertyInfo> ControllerProperties()
        {
            return Controller.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// The lookup controller that offers the choices of a facade type: the one whose rows are of
        /// that type, or whose rows stand for the record the facade shows. Opened as src opens its
        /// lookups (ConstructController), on the screen's context, once for each type.
        /// </summary>
        private IBaseLookupController LookupFor(Type facadeType, PropertyInfo of = null)
        {
            // A bank screen's own account is of the bank accounts; a line's account (the bank register entry's) of them all.
            var bankAccounts = BankAccountScreens.Contains(Controller.GetType()) && of?.Name != "LineAccount";
            if (!_lookups.TryGetValue((facadeType, bankAccounts), out var lookup))
            {
                var record = FacadeRecordType(facadeType);
                var controllerType = LookupControllers.Value.FirstOrDefault(t => LookupArguments(t)[2] == facadeType || LookupArguments(t)[3] == record);
                if (controllerType != null)
                {
                    var controller = (IController)Activator.CreateInstance(controllerType);
                    controller.InitializeController(Controller.Context, EntityInfo.Empty);
                    if (controller is UI.Controllers.LookupControls.CardLookupController cards)
                    {
                        // A screen offers the cards of its kind: customers on sales, suppliers on purchases, else every card.
                        var kind = Controller is UI.Controllers.Sales.ISalesControllerBase || Controller is UI.Controllers.Sales.ReceivePaymentController ? UI.API.Enums.CardSearchType.Customers
                            : Controller is UI.Controllers.Purchases.IPurchasesControllerBase || Controller is UI.Controllers.Purchases.PayBillController ? UI.API.Enums.CardSearchType.Suppliers : UI.API.Enums.CardSearchType.All;
                        cards.SetFilterType(new UI.Controllers.LookupControls.CardLookupFilter { CardType = kind, CardLookUpType = UI.API.Enums.CardLookupSearchType.Accounts });
                    }
                    if (controller is AccountLookupController accounts && bankAccounts)
                    {
                        accounts.AccListType = UI.API.Enums.AccountListType.BankAccount;
                    }
                    lookup = (IBaseLookupController)controller;
                }
                _lookups[(facadeType, bankAccounts)] = lookup;
            }
            return lookup;
        }

        /// <summary>The record (business object) type a facade is made over.</summary>
        private static Type FacadeRecordType(Type facadeType)
        {
            return facadeType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IUIObject<>))?.GetGenericArguments()[0];
        }

        /// <summary>The service, row, row facade and record types of a lookup controller; null for other types.</summary>
        private static Type[] LookupArguments(Type type)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BaseLookupController<,,,>))
                {
                    return type.GetGenericArguments();
                }
            }
            return null;
        }

        /// <summary>
        /// A drop-down of the rows the lookup offers (or the rows given), showing the record's value; a choice sets the
        /// property to the row, or to the record the row stands for when the property is of the record's facade, or to its id.
        /// </summary>
        private Control CreateChoice(object record, PropertyInfo property, IBaseLookupController lookup) => CreateChoice(record, property, (IEnumerable)lookup.DataList);

        private Control CreateChoice(object record, PropertyInfo property, IEnumerable choices)
        {
            var rows = choices.Cast<IUIObject>().ToList();
            var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300, Enabled = !IsReadOnly };
            choice.Items.AddRange(rows.Select(r => (object)new Choice(r)).ToArray());
            Func<int?> chosen = () => property.GetValue(record) as int? ?? (property.GetValue(record) as IUIObject)?.GetIdentity();
            Action show = () => choice.SelectedIndex = rows.FindIndex(r => r.GetIdentity() == chosen());
            show();
            // A refresh shows the record's value as the fields' bindings do.
            choice.Tag = show;
            if (record is System.ComponentModel.INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += (sender, e) => { if (e.PropertyName == property.Name || string.IsNullOrEmpty(e.PropertyName)) show(); };
            }
            choice.SelectedIndexChanged += (sender, e) =>
            {
                var row = (choice.SelectedItem as Choice)?.Row;
                if (row != null && row.GetIdentity() != chosen())
                {
                    // What the choice sets beside itself (a slip's rate from its activity) is shown anew.
                    Perform(() => { property.SetValue(record, property.PropertyType == typeof(int) || property.PropertyType == typeof(int?) ? row.GetIdentity() : ValueOf(row, property.PropertyType)); RefreshData(); });
                }
            };
            return choice;
        }

        /// <summary>The row itself, or the facade of the record it stands for, read from the file as the facades read theirs.</summary>
        private object ValueOf(IUIObject row, Type facadeType)
        {
            if (facadeType.IsInstanceOfType(row))
            {
                return row;
            }
            var find = typeof(IUIContext).GetMethods().Single(m => m.Name == nameof(IUIContext.TryGetReferenceObject) && m.GetGenericArguments().Length == 1).MakeGenericMethod(FacadeRecordType(facadeType));
            var arguments = new object[] { row.GetIdentity().Value, null };
            find.Invoke(Controller.Context, arguments);
            var value = (IUIObject)Activator.CreateInstance(facadeType, arguments[1]);
            value.SetContext(Controller.Context);
            return value;
        }

        /// <summary>A row of a drop-down, shown as its facade says where it says (a custom list value by its name), else by the first two texts of its record (such as number and name).</summary>
        private sealed class Choice
        {
            public Choice(IUIObject row)
            {
                Row = row;
            }

            public IUIObject Row { get; }

            public override string ToString()
            {
                if (Row.GetType().GetMethod(nameof(ToString), Type.EmptyTypes).DeclaringType != typeof(object))
                {
                    return Row.ToString();
                }
                var texts = FacadeRecordType(Row.GetType()).GetProperties().Where(p => p.PropertyType == typeof(string)).OrderBy(p => p.Name == "Identifier" || p.Name == "Code" ? 0 : 1)
                    .Select(p => p.GetValue(Row.BusinessObject) as string).Where(t => !string.IsNullOrEmpty(t));
                return string.Join("  ", texts.Take(2));
            }
        }

        /// <summary>
        /// A choice for each filter the controller offers (an enum property), and the fields of each filter
        /// object it holds (such as the journal's date range); a change reloads the list, or on a record
        /// screen refreshes its fields.
        /// </summary>
        private Control CreateFilters(IEnumerable<PropertyInfo> filters, bool reload)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            Action changed = () =>
            {
                if (reload)
                {
                    // The list is filled again in place, so the grid bound to it shows the new choice.
                    Controller.GetType().GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(Controller, new object[] { true });
                }
                RefreshData();
            };
            // A filter the list's search fields show (the activity log's) is shown there only.
            var searched = SearchFilterSetter(Controller)?.GetParameters()[0].ParameterType;
            foreach (var holder in ControllerProperties().Where(p => typeof(System.ComponentModel.INotifyPropertyChanged).IsAssignableFrom(p.PropertyType) && !typeof(IUIObject).IsAssignableFrom(p.PropertyType) && !typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != searched))
            {
                var value = (System.ComponentModel.INotifyPropertyChanged)holder.GetValue(Controller);
                if (HasEditableFields(value))
                {
                    value.PropertyChanged += (sender, e) => Perform(changed);
                    panel.Controls.Add(CreateFieldGroup(holder.Name, value));
                }
            }
            foreach (var (record, byKind) in reload ? RecordsByKind() : Enumerable.Empty<(PropertyInfo, MethodInfo)>())
            {
                // A list of the values of one record the controller offers by kind (the custom list whose values are listed): the kind chosen, then its record.
                var kinds = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
                kinds.Items.AddRange(Enum.GetValues(byKind.GetParameters()[0].ParameterType).Cast<object>().Distinct().ToArray());
                var records = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
                kinds.SelectedIndexChanged += (sender, e) => Perform(() => { records.Items.Clear(); records.Items.AddRange(((IEnumerable)byKind.Invoke(Controller, new[] { kinds.SelectedItem })).Cast<IUIObject>().Select(r => (object)new Choice(r)).ToArray()); });
                records.SelectedIndexChanged += (sender, e) => Perform(() => { record.SetValue(Controller, ((Choice)records.SelectedItem).Row); changed(); });
                panel.Controls.AddRange(new Control[] { new Label { Text = SplitWords(record.Name), AutoSize = true, Anchor = AnchorStyles.Left }, kinds, records });
            }
            AddRecordChoice(panel);
            // A list that leaves its inactive records out (cards, items, categories, activities, bank feed rules) shows them again when asked, as src's RefreshGridWithActiveStatus applies ShowInactive.
            var refreshActive = reload ? Controller.GetType().GetMethod("RefreshGridWithActiveStatus", Type.EmptyTypes) : null;
            var showInactive = Controller.GetType().GetProperty("ShowInactive");
            if (refreshActive != null && showInactive != null)
            {
                var box = new CheckBox { Text = "Show Inactive", AutoSize = true, Checked = (bool)showInactive.GetValue(Controller) };
                box.CheckedChanged += (sender, e) => Perform(() => { showInactive.SetValue(Controller, box.Checked); refreshActive.Invoke(Controller, null); RefreshData(); });
                panel.Controls.Add(box);
            }
            foreach (var filter in filters)
            {
                var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, DataSource = Enum.GetValues(filter.PropertyType).Cast<object>().Distinct().ToArray() };
                ShowKindNames(choice);
                choice.BindingContext = new BindingContext();
                choice.SelectedItem = filter.GetValue(Controller);
                choice.SelectedIndexChanged += (sender, e) => Perform(() =>
                {
                    filter.SetValue(Controller, choice.SelectedItem);
                    ShowRegisterEntry(true);
                    if (reload && _searchFilter != null)
                    {
                        SearchFilterSetter(Controller).Invoke(Controller, new[] { _searchFilter });
                        Relist();
                        return;
                    }
                    changed();
                });
                panel.Controls.Add(new Label { Text = SplitWords(filter.Name), AutoSize = true, Anchor = AnchorStyles.Left });
                panel.Controls.Add(choice);
            }
            return panel;
        }

        /// <summary>The records a list's controller is set to (a settable facade of its own) and the method that offers them by kind.</summary>
        private IEnumerable<(PropertyInfo, MethodInfo)> RecordsByKind()
        {
            return from record in ControllerProperties().Where(p => typeof(IUIObject).IsAssignableFrom(p.PropertyType))
                   from byKind in Controller.GetType().GetMethods().Where(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsEnum && typeof(IEnumerable<>).MakeGenericType(record.PropertyType).IsAssignableFrom(m.ReturnType)).Take(1)
                   select (record, byKind);
        }

        private static string SplitWords(string name)
        {
            return Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }

        private object ReadProperty(string name)
        {
            var property = Controller.GetType().GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            return property?.GetValue(Controller);
        }

        /// <summary>A controller without a record or list shows its first list, such as the recent files of the welcome screen; one handed a record that is no model (the employees to link to a category), that record's first list.</summary>
        private object FirstListProperty()
        {
            var handed = ReadProperty("DataRecord");
            var owner = handed != null && !(handed is IUIObject) ? handed : Controller;
            var property = owner.GetType().GetProperties().FirstOrDefault(p => typeof(IList).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0);
            return property?.GetValue(owner);
        }

        /// <summary>A controller method that acts on one item of its list; one that also takes the refresh to call after opens the item's screen.</summary>
        private static bool TakesItem(MethodInfo method, Type itemType)
        {
            var parameters = method.GetParameters();
            return parameters.Length >= 1 && parameters.Length <= 3 && parameters[0].ParameterType.IsAssignableFrom(itemType)
                && (parameters.Length == 1 || parameters.Last().ParameterType == typeof(BeginNotificationRefreshMethod)) && (parameters.Length < 3 || parameters[1].ParameterType.IsEnum);
        }

        /// <summary>Calls the controller's method on the row (or on none, for a new record), with the row's kind or the kind chosen where it takes one, and a refresh of the list.</summary>
        private void InvokeWithItem(MethodInfo method, object item, object kind = null)
        {
            BeginNotificationRefreshMethod refresh = args => Perform(Relist);
            var kindType = method.GetParameters().Length == 3 ? method.GetParameters()[1].ParameterType : null;
            kind = item == null || kindType == null ? kind : item.GetType().GetProperties().First(p => p.PropertyType == kindType).GetValue(item);
            method.Invoke(Controller, method.GetParameters().Length == 1 ? new[] { item } : kindType == null ? new[] { item, refresh } : new[] { item, kind, refresh });
            // A delete that answers a code (the purchases register's) leaves the relisting to its view.
            if (method.ReturnType == typeof(int))
            {
                Relist();
            }
            else
            {
                RefreshData();
            }
        }

        private void ChooseItem()
        {
            if (SelectedItem != null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private static Button AddButton(FlowLayoutPanel panel, string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            panel.Controls.Add(button);
            return button;
        }

        private void Perform(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                // A delete the user declined on its warnings is no error: the record and the screen stay.
                if (error is HuxleyUIException cancel && (cancel.Code == UIExceptionCode.DeleteCanceledByUser || cancel.Code == UIExceptionCode.DeleteCancelledByUser || cancel.Code == UIExceptionCode.DeletionCancelled))
                {
                    return;
                }
                if (!Controller.HandlePerformActionException(error))
                {
                    _alert.Show(MessageBoxAlertType.Error, error.Message, Text);
                }
                var isValidation = error is HuxleyValidationException || error is HuxleyUIValidationException;
                var context = Controller.Context;
                while (context is UIChildContext child)
                {
                    context = child.ParentContext;
                }
                if (!isValidation && context is UIContext session && session.RaiseDecoratorFaulting(error).ForceCloseFormOnAbort)
                {
                    ConfirmOnClose = false;
                    Close();
                }
            }
        }

        private bool InvokeSave()
        {
            var byTab = _offeredKinds != null && KindForms.ContainsKey(Controller.GetType());
            if (!byTab && KindForms.TryGetValue(Controller.GetType(), out var kindForm))
            {
                kindForm(Controller);
            }
            // A controller that puts the ticked lines into its record on demand does so before the record is saved.
            Controller.GetType().GetMethod("UpdateCheckedLines", Type.EmptyTypes)?.Invoke(Controller, null);
            _makeLines?.Invoke();
            if (!PassesChecks())
            {
                return false;
            }
            if (byTab)
            {
                return true;
            }
            var result = OwnRecords.TryGetValue(Controller.GetType(), out var own) ? new SaveResult { SaveSuccess = PassesOwnChecks(own.Record) && own.Save(this) }
                : (SaveResult)Controller.GetType().GetMethod("SaveChanges", new[] { typeof(IEnumerable<IUIObject>) }).Invoke(Controller, new object[] { new[] { DataRecord } });
            if (result != null && !result.SaveSuccess)
            {
                return false;
            }
            // The payroll settings' view sends the choices the onboarding service keeps once the record is saved.
            Controller.GetType().GetMethod("SendFairWorkInfoSetting", Type.EmptyTypes)?.Invoke(Controller, null);
            if (SaveSteps.TryGetValue(Controller.GetType(), out var saveStep))
            {
                saveStep(Controller);
            }
            _refreshMethod?.Invoke(new UINotificationArgs(Controller.EntInfo));
            _recorded = true;
            return true;
        }

        private void Save()
        {
            if (InvokeSave())
            {
                ConfirmOnClose = false;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Opens the list's row on its record screen to change it (a register's row as the record of its kind), or
        /// a new record of the kind chosen on the list for no row, with what the list's filter gives; once that is recorded, the list lists anew.
        /// </summary>
        private void OpenRow(UIViewType viewType, IUIObject row, Func<IUIObject, object[]> parameters, object newKind = null)
        {
            var kind = row == null ? newKind : row.GetType().GetProperty("Type")?.GetValue(row);
            var id = row?.GetIdentity() ?? row?.BusinessObject.GetType().GetProperty("Id")?.GetValue(row.BusinessObject);
            var entityType = kind != null && RowKinds.TryGetValue(kind, out var kindType) ? kindType : null;
            var fromList = ListParameters.TryGetValue(Controller.GetType(), out var listParameters) ? listParameters(Controller) : null;
            var entityInfo = row == null ? new EntityInfo(entityType, null, EditMode.New, fromList) : new EntityInfo(entityType, id, EditMode.Edit, parameters?.Invoke(row) ?? fromList);
            if (row == null && ListKinds.TryGetValue(Controller.GetType(), out var listKind))
            {
                (viewType, entityInfo) = NewOfKind(viewType, listKind(this));
            }
            Controller.Context.Presenter.ShowUIView(viewType, entityInfo, args => Perform(Relist));
        }

        /// <summary>The rows of a settings list are recorded together, and the screen closes once they are.</summary>
        private void SaveRows(IList rows)
        {
            if (InvokeSaveRows(rows))
            {
                ConfirmOnClose = false;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private bool InvokeSaveRows(IList rows)
        {
            _grid.EndEdit();
            var result = (SaveResult)Controller.GetType().GetMethod("SaveChanges", new[] { typeof(IEnumerable<IUIObject>) }).Invoke(Controller, new object[] { rows.Cast<IUIObject>().ToList() });
            return result == null || result.SaveSuccess;
        }

        /// <summary>
        /// Whether the controller has the service src's delete asks for (CallServiceDelete, through GetDeletingService, fails on none: the
        /// recurring transactions list's), or deletes its own way. A list of fixed slots edited in place (SettingsLists: the identifiers'
        /// letters, the accounts or jobs whose opening balances are entered) offers no Delete at all (above).
        /// </summary>
        private static bool HasDeletingService(IController controller)
        {
            var type = controller.GetType();
            var delete = type.GetMethod("CallServiceDelete", BindingFlags.NonPublic | BindingFlags.Instance);
            var service = type.GetMethod("GetDeletingService", BindingFlags.NonPublic | BindingFlags.Instance);
            return RowDeletes.ContainsKey(type) || delete == null || delete.GetBaseDefinition().DeclaringType != delete.DeclaringType || service == null || service.Invoke(controller, null) != null;
        }

        /// <summary>
        /// Whether a list's Delete has a record to delete: its rows carry their record's id (src's CallServiceDelete passes over a row
        /// without one, such as the Transaction Journal's lines), or the screen deletes a row its own way.
        /// </summary>
        private static bool RowsNameRecords(Type controllerType, Type rowType)
        {
            var delete = controllerType.GetMethod("CallServiceDelete", BindingFlags.NonPublic | BindingFlags.Instance);
            return typeof(IUIEntity).IsAssignableFrom(rowType) || rowType.GetProperties().Any(p => p.Name == "Id" && p.PropertyType == typeof(int))
                || RowDeletes.ContainsKey(controllerType) || delete == null || delete.GetBaseDefinition().DeclaringType != delete.DeclaringType;
        }

        /// <summary>
        /// Opens the recap of the record on screen: sales and purchases give their own parameters (with
        /// the payment made today), payments add their finance charge and discounts, others the record.
        /// </summary>
        private void ShowRecap()
        {
            var record = Controller is UI.Controllers.Banking.BankRegisterController register ? register.BankRegisterObject : (object)DataRecord;
            if (record == null || !Recaps.TryGetValue(Controller.GetType(), out var recap) && !HelperRecaps.TryGetValue(record.GetType(), out recap))
            {
                return;
            }
            if (Controller is UI.Controllers.Payroll.PayLiabilitiesController liabilities && liabilities.DataRecord.IsNew)
            {
                // The liabilities ticked become the payment's lines, as recording it does.
                liabilities.AddLinesToEvent();
            }
            var discounts = Controller.GetType().GetMethod("CreateDiscounts", Type.EmptyTypes);
            var parameters = Controller is UI.Controllers.Sales.ISalesControllerBase sale ? sale.GetRecapParameters()
                : Controller is UI.Controllers.Purchases.IPurchasesControllerBase purchase ? purchase.GetRecapParameters(Text)
                : discounts != null ? new[] { record, null, Controller.GetType().GetMethod("CreateFinanceChargeEvent").Invoke(Controller, null), discounts.Invoke(Controller, null) }
                : new object[] { record };
            Controller.Context.Presenter.ShowUIView(recap, new EntityInfo(record.GetType(), null, EditMode.Preview, parameters));
        }

        /// <summary>
        /// Opens a screen on what this one holds; once it closes, this screen takes back what it
        /// changed (the controller's way, when it offers one) and lists again.
        /// </summary>
        private GenericView ShowAndTakeBack(UIViewType viewType, EntityInfo entityInfo, Action takeBack)
        {
            Controller.Context.Presenter.ShowUIView(viewType, entityInfo);
            var view = Application.OpenForms.OfType<GenericView>().LastOrDefault(v => v.ViewType == viewType);
            if (view != null)
            {
                view.FormClosed += (sender, e) => Perform(() =>
                {
                    takeBack?.Invoke();
                    Controller.GetType().GetMethod("ResetData", new[] { typeof(bool) })?.Invoke(Controller, new object[] { true });
                    // A controller that dropped its list on the change (told of the save) lists anew into another.
                    _grid.DataSource = ReadProperty("DataList");
                    RefreshData();
                });
            }
            return view;
        }

        /// <summary>
        /// The print screen's filter is edited on its advanced filters screen (one that carries its form, with the form of its kind);
        /// Record takes it back through the controller's UpdateFilter (the form chosen for the kind recorded first); closed without Record, the filter takes back what it held (its own UpdateFilter).
        /// </summary>
        private void ShowAdvancedFilters(PropertyInfo property)
        {
            var filter = property.GetValue(Controller);
            var update = Controller.GetType().GetMethod("UpdateFilter", new[] { property.PropertyType });
            var copy = property.PropertyType.GetMethod("UpdateFilter", new[] { property.PropertyType });
            Action chooseForm = () => { if (FiltersWithForm.ContainsKey(Controller.GetType())) SalesPurchasesJobs.ChooseForm(Controller); };
            chooseForm();
            var kept = copy == null ? null : Activator.CreateInstance(property.PropertyType);
            copy?.Invoke(kept, new[] { filter });
            GenericView view = null;
            view = ShowAndTakeBack(AdvancedFilters[property.PropertyType], new EntityInfo(property.PropertyType, null, EditMode.Edit, filter), () =>
            {
                if (view.DialogResult != DialogResult.OK)
                {
                    copy?.Invoke(filter, new[] { kept });
                    return;
                }
                chooseForm();
                update?.Invoke(Controller, new[] { filter });
            });
            if (view != null && FiltersWithForm.TryGetValue(Controller.GetType(), out var kinds))
            {
                view._offeredKinds = kinds;
                view.RefreshData();
            }
        }

        /// <summary>The record on screen becomes a recurring transaction on its schedule screen, once it is valid as a template.</summary>
        private void SaveAsRecurring()
        {
            var errors = (Controller.GetType().GetMethod("GetTemplateValidationResults", Type.EmptyTypes)?.Invoke(Controller, null) as IEnumerable<API.Core.Validation.IValidationResult>)?
                .Where(r => r.Severity == API.Core.Validation.Severity.Error).ToList();
            if (errors?.Count > 0)
            {
                _alert.Show(MessageBoxAlertType.Error, string.Join(Environment.NewLine, errors.Select(r => r.Message)), Text);
                return;
            }
            var schedule = Schedules[Controller.GetType()];
            Controller.Context.Presenter.ShowUIView(schedule.View, new EntityInfo(schedule.Entity, null, EditMode.New, null, DataRecord.BusinessObject, null));
        }

        /// <summary>A recurring transaction of the screen's kind (its template, by name), chosen on the schedule list, opens as a new transaction made from it.</summary>
        private void UseRecurring()
        {
            var entity = Schedules[Controller.GetType()].Entity;
            var chosen = Controller.Context.Presenter.ShowUIViewDialog(UIViewType.RecurringTransactionScheduleList, new EntityInfo(null, null, EditMode.None, entity.Assembly.GetType(entity.FullName + "Template"))) as IUIObject;
            if (chosen?.BusinessObject is IScheduleList row)
            {
                UI.Controllers.Utils.BusinessEvents.BusinessEventsExtensionMethods.ShowUIViewForTemplate(Controller.Context.Presenter, row, _refreshMethod);
            }
        }

        /// <summary>The recurring transaction chosen is copied on the copy screen of its kind; the list then shows the copy.</summary>
        private void CreateCopy()
        {
            if (SelectedItem is IUIObject row && Copies.TryGetValue(((IScheduleList)row.BusinessObject).TemplateType, out var copy))
            {
                var view = ShowAndTakeBack(copy, new EntityInfo(null, null, EditMode.New, row.BusinessObject), null);
                if (view?.Controller is UI.Controllers.RecurringTransactions.ICreateCopyControllerBase copier)
                {
                    // No cards are chosen to copy it to, so it is copied once, keeping its own card.
                    copier.SelectedCards = new List<IUIObject>();
                }
            }
        }

        private void Delete()
        {
            var item = DataRecord ?? _grid?.CurrentRow?.DataBoundItem as IUIObject;
            if (item == null || _alert.Show(MessageBoxAlertType.Question, "Delete this record?", Text, MessageBoxAlertButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            if (RowDeletes.TryGetValue(Controller.GetType(), out var delete))
            {
                delete(Controller, item);
            }
            else
            {
                Controller.GetType().GetMethod("DeleteItem", new[] { typeof(IUIObject) }).Invoke(Controller, new object[] { item });
            }
            _refreshMethod?.Invoke(new UINotificationArgs(Controller.EntInfo));
            if (DataRecord != null)
            {
                ConfirmOnClose = false;
                Close();
            }
            else
            {
                RefreshData();
            }
        }

        private static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        private void RefreshData()
        {
            // The fields' bindings write back the values they are shown, which changes nothing (as on opening, OnShown).
            var unchanged = DataRecord?.IsDirty == false;
            _propertyGrid?.Refresh();
            foreach (Control field in Controls.OfType<Panel>().SelectMany(Descendants))
            {
                foreach (Binding binding in field.DataBindings)
                {
                    binding.ReadValue();
                }
                (field.Tag as Action)?.Invoke();
            }
            (((_grid?.DataSource as SharedRows)?.Rows ?? _grid?.DataSource) as IUIModelList)?.InvokeListChanged();
            _grid?.Refresh();
            if (unchanged)
            {
                DataRecord.ResetIsDirty();
            }
        }

        /// <summary>The rows over a list or a record's fields (its filter fields, its settings) take at most half the screen's height and scroll, the grid or fields filling the rest.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            foreach (var top in Controls.OfType<FlowLayoutPanel>().Where(p => p.Dock == DockStyle.Top))
            {
                top.AutoScroll = true;
                top.MaximumSize = new System.Drawing.Size(0, ClientSize.Height / 2);
            }
            base.OnLayout(levent);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (_openedUnchanged)
            {
                // The fields' bindings write back the values they were shown as the screen opens (a card's part's too), which changes nothing.
                DataRecord.ResetIsDirty();
                ((IUIObject)CardPartShown(ViewType)).ResetIsDirty();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A screen that edits its opener's record in place (payment details, terms) has no save of its own to ask for.
            // A settings list asks for its rows changed, a card for what its part handed back or changed in place unrecorded, a record whose lines are made from rows typed (a move) for any line they make;
            // a screen that keeps changes of its own (OwnChangesKept) for those, saved and dropped its own way.
            var own = OwnChangesKept();
            if (ConfirmOnClose && DialogResult != DialogResult.OK && !IsReadOnly && (own?.Changed() ?? (_partHandedBack || _partsShown.Any(p => p.IsDirty) || (DataRecord?.IsDirty ?? _settingsRows?.OfType<IUIObject>().Any(r => r.IsDirty) == true) || _makeLines?.Invoke() == true) && Controller.GetType().GetMethod("SaveChanges", new[] { typeof(IEnumerable<IUIObject>) }) != null))
            {
                var answer = _alert.Show(MessageBoxAlertType.Question, "Save the changes to this record?", Text, MessageBoxAlertButtons.YesNoCancel);
                if (answer == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (answer == DialogResult.Yes)
                {
                    e.Cancel = true;
                    Perform(() => e.Cancel = !(own?.Save() ?? (DataRecord != null ? InvokeSave() : InvokeSaveRows(_settingsRows))));
                    // Saved, the screen ends as Record ends it, so what waits on its record (a part handing back to its card) takes it.
                    if (!e.Cancel)
                    {
                        DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    own?.Drop();
                }
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            // A view that handed its controller on (to the view of its reversal) leaves the controller to that view.
            if (disposing && !_handedOn)
            {
                // A transaction that closes unrecorded gives back the in tray document it took as it opened (UnlinkDocument undoes a link made on the screen).
                if (!_recorded)
                {
                    Controller.GetType().GetMethod("UnlinkDocument", Type.EmptyTypes)?.Invoke(Controller, null);
                }
                // A controller that listens while its view is open (OnViewClosing) stops when the view goes.
                (Controller.GetType().GetMethod("OnViewClosing", Type.EmptyTypes) ?? Controller.GetType().GetMethod("ViewClosing", Type.EmptyTypes))?.Invoke(Controller, null);
                Controller.Dispose();
            }
            if (disposing)
            {
                foreach (var lookup in _lookups.Values.OfType<IDisposable>())
                {
                    lookup.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
