/*
 * Opens the program's screens and dialogs. For a view type, CreateView resolves the controller
 * class by name, creates it, gives it a context from the factory (narrowed by ForController) and
 * an EntityInfo adjusted by a chain of rules, then wraps it in a GenericView. ShowUIView shows
 * that view as an MDI child of the main window; ShowDialog shows it modally and works out its
 * answer. Every form made is tracked until it closes or is disposed, and the query, hide and close
 * methods read that list. The presenter also holds the active company file, the cached main
 * context and the sign-in context, which change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.App
{
    /// <summary>
    /// Opens screens: finds the controller of a view type, initialises it with a new context and
    /// shows it in the generic view, as an MDI child of the main window or as a modal dialog.
    /// </summary>
    public class UIViewPresenter : IUIViewPresenter
    {
        /// <summary>
        /// Prefix joined to each ControllerNames entry: "Help.AboutPremierController" becomes the
        /// full name VALNEVIK.Huxley.UI.Controllers.Help.AboutPremierController, which
        /// GetControllerType looks up in this presenter's own assembly.
        /// </summary>
        private const string ControllerNamespace = "VALNEVIK.Huxley.UI.Controllers.";

        /// <summary>
        /// Controller class of each view type, by name, so a view type whose controller is not in
        /// the build yet resolves to nothing and shows that the screen is not available.
        /// </summary>
        private static readonly Dictionary<UIViewType, string> ControllerNames = new Dictionary<UIViewType, string>
        {
            { UIViewType.AboutPremier, "Help.AboutPremierController" },
            { UIViewType.Account, "Accounts.AccountController" },
            { UIViewType.AccountBudget, "Budgets.AccountBudgetController" },
            { UIViewType.AccountBudgetShortCut, "Budgets.AccountBudgetShortCutController" },
            { UIViewType.AccountList, "Accounts.AccountListController" },
            { UIViewType.AccountOpeningBalances, "Setup.BalancesAccountController" },
            { UIViewType.AccountPaySpendMoneyOut, "Banking.SpendMoneyController" },
            { UIViewType.AccountPayableInvoice, "Purchases.EnterPurchasesController" },
            { UIViewType.AccountRegisters, "AccountRegisters.AccountRegistersController" },
            { UIViewType.AccountsPayableList, "ToDoList.AccountsPayableListController" },
            { UIViewType.SaleOrdersList, "ToDoList.SaleOrdersListController" },
            { UIViewType.PurchaseOrdersList, "ToDoList.PurchaseOrdersListController" },
            { UIViewType.StockAlertsList, "ToDoList.StockAlertsListController" },
            { UIViewType.PurchaseBillView, "Purchases.EnterPurchasesBillController" },
            { UIViewType.Purchases_EnterNewQuote, "Purchases.EnterPurchasesQuoteController" },
            { UIViewType.AccountsReceivableList, "ToDoList.AccountsReceivableListController" },
            { UIViewType.ActivationWizard, "ActivationAndConfirmation.ActivationController" },
            { UIViewType.Activity, "TimeBilling.ActivityDetailController" },
            { UIViewType.ActivityHistory, "TimeBilling.ActivityHistoryController" },
            { UIViewType.ActivityList, "TimeBilling.ActivityListController" },
            { UIViewType.ActivityLog, "TimeBilling.ActivityLogController" },
            { UIViewType.ActivitySlip, "TimeBilling.ActivitySlipController" },
            { UIViewType.AddNetworkLibrary, "Library.AddNetworkLibraryController" },
            { UIViewType.AdvanceSearchList, "SalesAndPurchases.AdvanceSearchListController" },
            { UIViewType.AgedPayableAnalysis, "Cards.AgedPayableAnalysisController" },
            { UIViewType.ApplyPurchaseReturn, "Purchases.ApplyToPurchaseController" },
            { UIViewType.ApplySaleReturn, "Sales.ApplyToSaleController" },
            { UIViewType.Attachments, "Attachments.AttachmentsController" },
            { UIViewType.AutoBuildItem, "InventoryItems.AutoBuildItemController" },
            { UIViewType.BackOrderList, "Sales.BackOrderListController" },
            { UIViewType.BackupRestore, "BackupRestore.BackupController" },
            { UIViewType.BackupRestoreConfirmation, "BackupRestore.BackupAlertAdviseController" },
            { UIViewType.BackupRestoreLocations, "BackupRestore.BackupRestoreLocationsController" },
            { UIViewType.BankFeedRule, "Banking.BankFeeds.BankFeedsTransactionRuleDetailController" },
            { UIViewType.BankDeposit, "Banking.PrepareBankDepositController" },
            { UIViewType.BankFeeds, "Banking.BankFeeds.BankFeedsMatchTransactionController" },
            { UIViewType.BankFeedsFindTransaction, "Banking.BankFeeds.BankFeedsFindTransactionController" },
            { UIViewType.BankFeedsTransactionRuleList, "Banking.BankFeeds.BankFeedsTransactionRuleListController" },
            { UIViewType.BankingAndDepositAdjustment, "Banking.BankingAndDepositAdjustmentController" },
            { UIViewType.BankingLinkedAccounts, "Setup.BankingLinkedAccountsController" },
            { UIViewType.BankPaymentDetails, "PaymentDetail.BankPaymentDetailsController" },
            { UIViewType.BankRegister, "Banking.BankRegisterController" },
            { UIViewType.BankRegisterReceivePayment, "Banking.BankRegisterReceivePaymentController" },
            { UIViewType.BASInformation, "Accounts.BASInformationController" },
            { UIViewType.BASLink, "Accounts.BASLinkController" },
            { UIViewType.BASLinkFormSelection, "Accounts.BASLinkFormSelectionController" },
            { UIViewType.BuildAssemblies, "InventoryItems.BuildItemController" },
            { UIViewType.BuildItemRecap, "CashTransactions.BuildItemRecapController" },
            { UIViewType.BusinessCalendar, "Setup.BusinessCalendarController" },
            { UIViewType.BusinessInsights, "Accounts.BusinessInsightsCashPositionController" },
            { UIViewType.BusinessInsightsAccounts, "Accounts.BusinessInsights.BusinessInsightsAccountsController" },
            { UIViewType.BusinessInsightsAgedPayable, "Accounts.BusinessInsightsAgedPayableController" },
            { UIViewType.BusinessInsightsAgedPayableBySupplier, "Accounts.BusinessInsightsAgedPayableBySupplierController" },
            { UIViewType.BusinessInsightsAgedReceivable, "Accounts.BusinessInsightsAgedReceivableController" },
            { UIViewType.BusinessInsightsAgedReceivableByCustomer, "Accounts.BusinessInsightsAgedReceivableByCustomerController" },
            { UIViewType.BusinessInsightsBankingCreditCardAccounts, "Accounts.BusinessInsights.BusinessInsightsBankingCreditCardAccountsController" },
            { UIViewType.BusinessInsightsCashFlowWorksheet, "BusinessInsights.BusinessInsightsCashFlowWorksheetController" },
            { UIViewType.BusinessInsightsCashPositionEstimate, "Accounts.BusinessInsightsCashPositionEstimateController" },
            { UIViewType.BusinessInsightsCashPositionEstimateDetail, "Accounts.BusinessInsightsCashPositionEstimateDetailController" },
            { UIViewType.BusinessInsightsCumulativeIncomeExpensesPL, "Accounts.BusinessInsightsCumulativeIncomeExpensesPLController" },
            { UIViewType.BusinessInsightsCurrentMonthProfitability, "Accounts.BusinessInsightsCurrentMonthProfitabilityController" },
            { UIViewType.BusinessInsightsCustomerSalesHistory, "Accounts.BusinessInsightsCustomerSalesHistoryController" },
            { UIViewType.BusinessInsightsCustomersOwing, "Accounts.BusinessInsightsCustomersOwingController" },
            { UIViewType.BusinessInsightsCustomise, "BusinessInsights.BusinessInsightsCustomiseController" },
            { UIViewType.BusinessInsightsIncomeExpenses, "Accounts.BusinessInsightsIncomeExpensesController" },
            { UIViewType.BusinessInsightsItemProfitMargin, "Accounts.BusinessInsights.BusinessInsightsItemProfitMarginController" },
            { UIViewType.BusinessInsightsPendingSales, "BusinessInsights.BusinessInsightsPendingSalesController" },
            { UIViewType.BusinessInsightsSalesActivities, "BusinessInsights.BusinessInsightsSalesActivitiesController" },
            { UIViewType.BusinessInsightsSalesForecast, "BusinessInsights.BusinessInsightsSalesForecastController" },
            { UIViewType.BusinessInsightsSalesVSBudget, "BusinessInsights.BusinessInsightsSalesVSBudgetController" },
            { UIViewType.BusinessInsightsSupplierPurchaseHistory, "Accounts.BusinessInsightsSupplierPurchaseHistoryController" },
            { UIViewType.BusinessInsightsSuppliersOwed, "Accounts.BusinessInsightsSuppliersOwedController" },
            { UIViewType.BusinessInsightsTopCustomers, "Accounts.BusinessInsightsTopCustomersController" },
            { UIViewType.BusinessInsightsTopSellingItems, "Accounts.BusinessInsightsTopSellingItemsController" },
            { UIViewType.BusinessInsightsTopSpending, "Accounts.BusinessInsightsTopSpendingController" },
            { UIViewType.BusinessInsightsTopSuppliers, "Accounts.BusinessInsightsTopSuppliersController" },
            { UIViewType.Card, "Cards.CardDetailController" },
            { UIViewType.CardAdvanceSearch, "Cards.CardAdvanceSearchController" },
            { UIViewType.CardBuyingDetails, "Cards.CardBuyingDetailsController" },
            { UIViewType.CardEmail, "Cards.CardEmailController" },
            { UIViewType.CardFileDialogFlareInviteForm, "Cards.InviteEmployeeController" },
            { UIViewType.CardJob, "Cards.CardJobController" },
            { UIViewType.CardList, "Cards.CardListController" },
            { UIViewType.CardPaymentDetailsCustomer, "Cards.CardPaymentDetailsCustomerController" },
            { UIViewType.CardPaymentDetailsEmployee, "Cards.CardPaymentDetailsEmployeeController" },
            { UIViewType.CardPaymentDetailsEmployeeNZ, "Cards.CardPaymentDetailsEmployeeNZController" },
            { UIViewType.CardPaymentDetailsSupplierNZ, "Cards.CardPaymentDetailsSupplierNZController" },
            { UIViewType.CardRegisters, "Cards.CardRegistersController" },
            { UIViewType.Cards_CardPaymentDetails, "Cards.CardPaymentDetailsController" },
            { UIViewType.CardSellingDetails, "Cards.CardSellingDetailsController" },
            { UIViewType.CardSummaryList, "Cards.CardSummaryListController" },
            { UIViewType.CategoryList, "Category.CategoryListController" },
            { UIViewType.ChangePassword, "Users.ChangePasswordController" },
            { UIViewType.ChangeProductLevel, "ActivationAndConfirmation.ChangeProductLevelController" },
            { UIViewType.ChangeSerialNumber, "ActivationAndConfirmation.ChangeSerialNumberController" },
            { UIViewType.ChangeSerialNumberSingleStep, "ActivationAndConfirmation.ChangeSerialNumberSingleStepController" },
            { UIViewType.CheckInCompanyFile, "Sync.CheckInCompanyFileController" },
            { UIViewType.Cheque_PrintPayCheques, "Banking.PrintingChequesController" },
            { UIViewType.ChooseSchedulePayments, "Sales.ChooseSchedulePaymentsController" },
            { UIViewType.CloseAPayrollYear, "ClosePayrollYear.CloseAPayrollYearController" },
            { UIViewType.CloudRegistration, "Collaboration.CloudRegistrationController" },
            { UIViewType.CombineAccounts, "Accounts.CombineAccountsController" },
            { UIViewType.CombineCards, "Cards.CombineCardsController" },
            { UIViewType.CombineTaxCodes, "TaxCodes.CombineTaxCodesController" },
            { UIViewType.CommandCentre, "CommandCentre.CommandCentreController" },
            { UIViewType.Comment, "SalesAndPurchases.CommentController" },
            { UIViewType.CommentList, "SalesAndPurchases.CommentListController" },
            { UIViewType.CompanyDataAuditor, "Accounts.CompanyDataAuditor.CompanyDataAuditorController" },
            { UIViewType.CompanyFileReadOnlyModeMessage, "ActivationAndConfirmation.CompanyFileReadOnlyModeMessageController" },
            { UIViewType.CompanyFileUpdating, "Sync.SyncDownOnlineCompanyFileProgressBarController" },
            { UIViewType.CompanyInfo, "Setup.CompanyInfoController" },
            { UIViewType.CompanySetupWizard, "EasySetupAssistants.EasySetupAssistantsCentreController" },
            { UIViewType.ConfirmSuperRegistration, "Payroll.ARLive.ConfirmSuperRegistrationController" },
            { UIViewType.ContactAlertsList, "ToDoList.ContactAlertsListController" },
            { UIViewType.ContactLog, "Cards.ContactLogController" },
            { UIViewType.CountInventory, "InventoryItems.CountInventoryController" },
            { UIViewType.CreateCopyCashPayment, "RecurringTransactions.CreateCopyCashPaymentController" },
            { UIViewType.CreateCopyCashReceipt, "RecurringTransactions.CreateCopyCashReceiptController" },
            { UIViewType.CreateCopyGeneralAccounting, "RecurringTransactions.CreateCopyGeneralAccountingController" },
            { UIViewType.CreateCopyPurchase, "RecurringTransactions.CreateCopyPurchaseController" },
            { UIViewType.CreateCopyPurchaseOrder, "RecurringTransactions.CreateCopyPurchaseOrderController" },
            { UIViewType.CreateCopyPurchaseQuote, "RecurringTransactions.CreateCopyPurchaseQuoteController" },
            { UIViewType.CreateCopySale, "RecurringTransactions.CreateCopySaleController" },
            { UIViewType.CreateCopySaleOrder, "RecurringTransactions.CreateCopySaleOrderController" },
            { UIViewType.CreateCopySaleQuote, "RecurringTransactions.CreateCopySaleQuoteController" },
            { UIViewType.CreateCopyTransferMoney, "RecurringTransactions.CreateCopyTransferMoneyController" },
            { UIViewType.CreatePersonalisedLetters, "Cards.CreatePersonalisedLettersController" },
            { UIViewType.CreatePersonalisedLettersAdvancedSearch, "Cards.CreatePersonalisedLettersAdvancedSearchController" },
            { UIViewType.CreditTerms, "CreditTerms.CreditTermsController" },
            { UIViewType.Currency, "Currency.CurrencyController" },
            { UIViewType.CurrencyList, "Currency.CurrencyListController" },
            { UIViewType.CustomerBalances, "Setup.CustomerBalancesController" },
            { UIViewType.CustomerCreditAndHold, "Cards.CustomerCreditAndHoldController" },
            { UIViewType.CustomerHistory, "Cards.CustomerHistoryController" },
            { UIViewType.CustomerReimburse, "Reimburse.CustomerReimburseController" },
            { UIViewType.CustomListsFieldsandNames, "CustomLists.CustomListsFieldsandNamesController" },
            { UIViewType.CustomListsValue, "CustomLists.CustomListsValueController" },
            { UIViewType.DatabaseSelection, "DatabaseSelection.DatabaseSelectionController" },
            { UIViewType.DeductionPayrollCategory, "Payroll.PayrollCategories.DeductionPayrollCategoryController" },
            { UIViewType.DeductionPayrollCategoryDetail, "Payroll.PayrollCategories.DeductionPayrollCategoryDetailController" },
            { UIViewType.DepositSchedule, "Sales.DepositScheduleController" },
            { UIViewType.DownloadCompanyFile, "Sync.DownloadOnlineCompanyFileController" },
            { UIViewType.DuplicateFileName, "Sync.DuplicateSyncFileController" },
            { UIViewType.EasySetupAssistantsCentre, "EasySetupAssistants.EasySetupAssistantsCentreController" },
            { UIViewType.Email, "SalesAndPurchases.SendEmailController" },
            { UIViewType.EmailAssistant, "EmailAssistant.EmailAssistantController" },
            { UIViewType.EmployeeFlareOnboarding, "FlareOnboarding.EmployeeSelfOnboardingController" },
            { UIViewType.EmployeePayrollDetails, "Cards.EmployeePayroll.EmployeePayrollDetailsController" },
            { UIViewType.EmployeeReviewAndComplete, "FlareOnboarding.EmployeeReviewAndCompleteController" },
            { UIViewType.EmployeeSelectPayCategories, "Payroll.ProcessPayroll.ARLive.LinkedCategoriesController" },
            { UIViewType.EmploymentClassification, "Payroll.EmploymentClassificationController" },
            { UIViewType.EmploymentClassificationList, "Payroll.EmploymentClassificationListController" },
            { UIViewType.EnterPurchasesExistingQuoteOrder, "Purchases.EnterPurchasesExistingQuoteOrderController" },
            { UIViewType.EntitlementDetail, "Payroll.PayrollCategories.EntitlementDetailController" },
            { UIViewType.EntitlementPayrollCategory, "Payroll.PayrollCategories.EntitlementPayrollCategoryController" },
            { UIViewType.ESAAccounts, "EasySetupAssistants.ESAAccountsController" },
            { UIViewType.ESABaseCreditTerm, "EasySetupAssistants.ESABaseCreditTermController" },
            { UIViewType.ESACustomise, "EasySetupAssistants.ESACustomiseController" },
            { UIViewType.ESALinkedAccounts, "EasySetupAssistants.ESABaseLinkedAccount" },
            { UIViewType.ESAPayrollCategories, "EasySetupAssistants.ESAPayrollsCategoryListController" },
            { UIViewType.ESAPayrolls, "EasySetupAssistants.ESAPayrollsController" },
            { UIViewType.ESAPayrollsEmployeeList, "EasySetupAssistants.ESAPayrollsEmployeeListController" },
            { UIViewType.ESAPreferences, "EasySetupAssistants.ESAPreferencesController" },
            { UIViewType.ESAPurchase, "EasySetupAssistants.ESAPurchaseController" },
            { UIViewType.ESASalesHistoricalSales, "EasySetupAssistants.ESASalesHistoricalSalesController" },
            { UIViewType.ETPBenefitType, "Payroll.ProcessPayroll.ARLive.ETPBenefitTypeController" },
            { UIViewType.ExpenseExemptions, "Payroll.PayrollCategories.ExpenseExemptionsController" },
            { UIViewType.ExpensePayrollCategory, "Payroll.PayrollCategories.ExpensePayrollCategoryController" },
            { UIViewType.ExpensePayrollCategoryDetail, "Payroll.PayrollCategories.ExpensePayrollCategoryDetailController" },
            { UIViewType.ExpiringDiscountsList, "ToDoList.ExpiringDiscountsListController" },
            { UIViewType.ExportForms, "ImportExportForms.ExportFormsController" },
            { UIViewType.FileApplication_ActivationWizard, "ActivationAndConfirmation.ActivationController" },
            { UIViewType.FileApplication_ConfirmationWizard, "ActivationAndConfirmation.ConfirmationController" },
            { UIViewType.FileApplication_ReadOnlyLicensingSummary, "ActivationAndConfirmation.CompanyFileReadOnlyModeMessageController" },
            { UIViewType.FindOnlineFiles, "Collaboration.FindOnlineFilesController" },
            { UIViewType.FindTransactions, "FindTransactions.FindTransactionsAccountController" },
            { UIViewType.FindTransactionsBill, "FindTransactions.FindTransactionsBillController" },
            { UIViewType.FindTransactionsCard, "FindTransactions.FindTransactionsCardController" },
            { UIViewType.FindTransactionsCategory, "FindTransactions.FindTransactionsCategoryController" },
            { UIViewType.FindTransactionSimpleSearch, "FindTransactions.FindTransactionSimpleSearchController" },
            { UIViewType.FindTransactionsInvoice, "FindTransactions.FindTransactionsInvoiceController" },
            { UIViewType.FindTransactionsItem, "FindTransactions.FindTransactionsItemController" },
            { UIViewType.FindTransactionsJob, "FindTransactions.FindTransactionsJobController" },
            { UIViewType.FindTransactionsPayrollCategory, "FindTransactions.FindTransactionsPayrollCategoryController" },
            { UIViewType.FundPrint, "Funds.FundPrintController" },
            { UIViewType.FundPrintAdvancedFilter, "Funds.FundPrintAdvancedFilterController" },
            { UIViewType.GeneralJournalTransactions, "CashTransactions.TransactionJournalController" },
            { UIViewType.GeneralPayrollInfo, "Setup.PayrollGeneralInfoController" },
            { UIViewType.GeneralPreferences, "Setup.PreferencesController" },
            { UIViewType.GetStatement, "Banking.GetStatementController" },
            { UIViewType.GetStatementConnectBankAccount, "Banking.GetStatementConnectBankAccountController" },
            { UIViewType.GetStatementGetBankFileName, "Banking.GetStatementGetBankFileNameController" },
            { UIViewType.HistoricalPurchase, "SalesAndPurchases.HistoricalPurchaseController" },
            { UIViewType.HistoricalPurchaseRecap, "CashTransactions.HistoricalPurchaseRecapController" },
            { UIViewType.HistoricalSale, "SalesAndPurchases.HistoricalSaleController" },
            { UIViewType.HistoricalSaleRecap, "CashTransactions.HistoricalSaleRecapController" },
            { UIViewType.HourlyWagesPayrollCategory, "Payroll.PayrollCategories.HourlyWagesPayrollCategoryController" },
            { UIViewType.Identifier, "Identifiers.IdentifierController" },
            { UIViewType.ImportAssistFileSelect, "MPS.ImportAssist.ImportAssistFileSelectController" },
            { UIViewType.ImportAssistResults, "MPS.ImportAssist.ImportAssistResultsController" },
            { UIViewType.ImportAssistSettings, "MPS.ImportAssist.ImportAssistSettingsController" },
            { UIViewType.ImportBankFeedEducation, "Banking.BankFeeds.Education.ImportBankFeedProgressController" },
            { UIViewType.ImportBankFeedEducationTransaction, "Banking.BankFeeds.Education.ImportBankFeedEducationTransactionController" },
            { UIViewType.ImportExport, "ImportExport.ImportExportController" },
            { UIViewType.ImportForms, "ImportExportForms.ImportFormsController" },
            { UIViewType.ImportRetailManagerErrorPage, "ImportExportForms.ImportRetailManagerErrorPageController" },
            { UIViewType.InProductMessaging, "ProductMessage.InProductMessagingNotificationController" },
            { UIViewType.InTray, "InTray.InTrayController" },
            { UIViewType.InTrayEmailIn, "InTray.InTrayEmailInController" },
            { UIViewType.InTrayLinkToExisting, "InTray.LinkExistingBillController" },
            { UIViewType.InTrayLinkToExistingSpendMoney, "InTray.LinkExistingSpendMoneyController" },
            { UIViewType.InventoryAdjustment, "InventoryItems.AdjustInventoryController" },
            { UIViewType.InventoryAdjustmentRecap, "CashTransactions.InventoryAdjustmentRecapController" },
            { UIViewType.InventoryItem, "InventoryItems.InventoryItemController" },
            { UIViewType.InvoiceSummaryList, "TimeBilling.TimeBillingInvoice.InvoiceSummaryListController" },
            { UIViewType.ItemAdvanceSearch, "InventoryItems.ItemAdvanceSearchController" },
            { UIViewType.ItemCopyFromSummary, "InventoryItems.ItemCopyFromSummaryController" },
            { UIViewType.ItemList, "InventoryItems.ItemListController" },
            { UIViewType.ItemLocationSummary, "InventoryItems.ItemLocationSummaryController" },
            { UIViewType.ItemRegisters, "ItemRegisters.ItemRegistersController" },
            { UIViewType.ItemsRegister, "InventoryItems.ItemsRegisterController" },
            { UIViewType.Job, "Jobs.JobController" },
            { UIViewType.JobBalances, "Setup.JobBalancesController" },
            { UIViewType.JobBudgets, "Setup.BalancesJobController" },
            { UIViewType.JobList, "Jobs.JobListController" },
            { UIViewType.JobReimburse, "Reimburse.JobReimburseController" },
            { UIViewType.JournalTransaction, "RecordJournal.RecordJournalController" },
            { UIViewType.JournalTransactions, "CashTransactions.PaySuperannuationRecapController" },
            { UIViewType.LeaveTrackingInfo, "Payroll.ProcessPayroll.ARLive.LeaveTrackingInfoTemplateController" },
            { UIViewType.LibraryBrowser, "Library.LibraryBrowserController" },
            { UIViewType.LinkedEmployees, "Payroll.PayrollCategories.LinkedEmployeesController" },
            { UIViewType.LoadSavedPayRunIntro, "Payroll.ProcessPayroll.ARLive.LoadSavedPayRunController" },
            { UIViewType.LoadTaxTable, "Setup.LoadTaxTablesController" },
            { UIViewType.LoansAndFinance, "Banking.LoansAndFinanceController" },
            { UIViewType.Location, "Locations.LocationController" },
            { UIViewType.LocationList, "Locations.LocationListController" },
            { UIViewType.Login, "Users.UserLoginController" },
            { UIViewType.MainFormContainer, "MainFormContainerController" },
            { UIViewType.ManageBankFeeds, "Banking.BankFeeds.ManageBankFeedsController" },
            { UIViewType.ManagePayments, "Payroll.ARLive.ManagePaymentsController" },
            { UIViewType.ManageRoleDetails, "Users.UAC.ManageRoleDetailsController" },
            { UIViewType.ManageRoles, "Users.UAC.ManageRolesController" },
            { UIViewType.Markup, "Reimburse.MarkupController" },
            { UIViewType.MatchTransaction, "Banking.MatchTransactionController" },
            { UIViewType.MigrateMyoFile, "Migrator.MigrateMyoFileController" },
            { UIViewType.MoveItem, "InventoryItems.MoveItemController" },
            { UIViewType.MoveItemSummary, "InventoryItems.MoveItemSummaryController" },
            { UIViewType.MSuperAuthenticationViewDialog, "Authorisation.ARLive.ValnevikIdentityLoginController" },
            { UIViewType.MSuperAuthorisation, "Authorisation.ARLive.AuthorisePaymentController" },
            { UIViewType.MultipleActivitySlipList, "TimeBilling.MultipleActivitySlipListController" },
            { UIViewType.NewCompanyFile, "EasySetupAssistants.NewCompanyFileController" },
            { UIViewType.NewGeneralPayrollInfo, "Setup.PayrollGeneralInfoController" },
            { UIViewType.NewItemSalesWithBackorderAlert, "Sales.NewItemSalesWithBackorderAlertController" },
            { UIViewType.NotEntitledToTaxTablesAlert, "Payroll.ProcessPayroll.ARLive.NotEntitledToTaxTablesAlertController" },
            { UIViewType.Notifications, "ToDoList.NotificationsController" },
            { UIViewType.NZGSTReturn, "Accounts.NZGSTReturnController" },
            { UIViewType.OAuthAuthenticationViewDialog, "Authorisation.OAuthLoginController" },
            { UIViewType.OfflinePassword, "Users.OfflinePasswordController" },
            { UIViewType.OnlineBackup, "OnlineBackupRestore.OnlineBackupController" },
            { UIViewType.OnlineRestore, "OnlineBackupRestore.OnlineRestoreController" },
            { UIViewType.OutlookSynchronisation, "Integration.OutlookSync.OutlookSynchronisationController" },
            { UIViewType.OutlookSynchronisationWarning, "Integration.OutlookSync.OutlookSynchronisationWarningController" },
            { UIViewType.OutlookSyncSettings, "Integration.OutlookSync.OutlookSynchronisationSettingsController" },
            { UIViewType.PayBill, "Purchases.PayBillController" },
            { UIViewType.PayBillHelperRecap, "CashTransactions.PayBillHelperRecapController" },
            { UIViewType.PayBillRecap, "CashTransactions.PayBillRecapController" },
            { UIViewType.PayEmployeeBankingDetails, "Payroll.ProcessPayroll.BankingDetailsController" },
            { UIViewType.PayEmployeeJobSelection, "Payroll.JobSelectionController" },
            { UIViewType.PayEmployeeLeaveTrackingInfo, "Payroll.ProcessPayroll.LeaveTrackingInfoController" },
            { UIViewType.PayEmployeeRecap, "CashTransactions.PayEmployeeRecapController" },
            { UIViewType.PayEmployeeTemplateRecapTransaction, "CashTransactions.PayEmployeeTemplateRecapARLiveController" },
            { UIViewType.PayEmployeeTemplateProperties, "Payroll.ProcessPayroll.ARLive.BankingDetailsTemplateController" },
            { UIViewType.PayEmployees, "Payroll.ProcessPayroll.PayEmployeeController" },
            { UIViewType.PayLeaveInAdvanceParameters, "Payroll.ProcessPayroll.ARLive.ProcessPayrollLeaveInAdvanceController" },
            { UIViewType.PayLiabilitiesRecap, "CashTransactions.PayLiabilitiesRecapController" },
            { UIViewType.PaymentDetail_CardPaymentDetails, "PaymentDetail.CardPaymentDetailsController" },
            { UIViewType.PaymentDetails, "Banking.PaymentDetailsController" },
            { UIViewType.PaymentDetailsBank, "PaymentDetail.PaymentDetailsBankController" },
            { UIViewType.PaymentDetailsCreditCard, "PaymentDetail.PaymentDetailsCreditCardController" },
            { UIViewType.PaymentMethod, "SalesAndPurchases.PaymentMethodController" },
            { UIViewType.PaymentMethodList, "SalesAndPurchases.PaymentMethodListController" },
            { UIViewType.PaymentOptions, "Sales.PaymentOptionsController" },
            { UIViewType.PaymentScheduleEdit, "Sales.PaymentScheduleEditController" },
            { UIViewType.PaymentScheduleFeedback, "Sales.PaymentScheduleFeedbackController" },
            { UIViewType.PayRefundRecap, "CashTransactions.PayRefundRecapController" },
            { UIViewType.PayrollCategoryList, "Payroll.PayrollCategories.WagesPayrollCategoryController" },
            { UIViewType.PayrollJobAllocationForm, "Payroll.ProcessPayroll.ARLive.JobSelectionController" },
            { UIViewType.PayrollLiabilities, "Payroll.PayLiabilitiesController" },
            { UIViewType.PayrollLinkedAccounts, "Setup.PayrollLinkedAccountsController" },
            { UIViewType.PayrollTimesheet, "Timesheet.TimesheetEntryController" },
            { UIViewType.PayRun_PayslipOptionsView, "Payroll.PrintPaySlipsController" },
            { UIViewType.PayRunFilterDetails, "Payroll.ProcessPayroll.ARLive.PayRunAdvancedFilterController" },
            { UIViewType.PaySuperannuation, "Payroll.ARLive.PaySuperannuationController" },
            { UIViewType.PaySuperannuationModal, "Payroll.ARLive.PaySuperannuationController" },
            { UIViewType.PaySuperannuationRecap, "CashTransactions.PaySuperannuationRecapController" },
            { UIViewType.Preferences, "Setup.PreferencesController" },
            { UIViewType.PreferencesEmail, "Setup.PreferencesEmailController" },
            { UIViewType.PreferencesUIForm, "Setup.PreferencesController" },
            { UIViewType.PrintAdvices, "Banking.PrintAdvicesController" },
            { UIViewType.PrintAdvicesAdvancedFilters, "Banking.PrintAdvicesAdvancedFiltersController" },
            { UIViewType.PrintAdvicesEmail, "Banking.PrintAdvicesEmailController" },
            { UIViewType.PrintAdvicesPrintAdvancedFilters, "Banking.PrintAdvicesPrintAdvancedFiltersController" },
            { UIViewType.PrintAdvicesPrinting, "Banking.PrintAdvicesPrintingController" },
            { UIViewType.PrintingCheques, "Banking.PrintingChequesController" },
            { UIViewType.PrintingChequesAdvancedFilters, "Banking.PrintingChequesAdvancedFiltersController" },
            { UIViewType.PrintInvoices, "Sales.PrintInvoicesController" },
            { UIViewType.PrintInvoicesAdvancedFilters, "Sales.PrintInvoicesAdvancedFiltersController" },
            { UIViewType.PrintInvoicesEmail, "Sales.PrintInvoicesEmailController" },
            { UIViewType.PrintInvoicesPrinting, "Sales.PrintInvoicesPrintingController" },
            { UIViewType.PrintMailingLabels, "Cards.PrintMailingLabelsController" },
            { UIViewType.PrintMailingLabelsAdvancedSearch, "Cards.PrintMailingLabelsAdvancedSearchController" },
            { UIViewType.PrintPaySlipsAdvancedFilters, "Payroll.PrintPaySlipsAdvancedFiltersController" },
            { UIViewType.PrintPaySlipsEmail, "Payroll.EmailPaySlipsController" },
            { UIViewType.PrintPurchases, "SalesAndPurchases.PrintPurchasesController" },
            { UIViewType.PrintPurchasesAdvancedFilters, "SalesAndPurchases.PrintPurchasesAdvancedFiltersController" },
            { UIViewType.PrintPurchasesEmail, "SalesAndPurchases.PrintPurchasesEmailController" },
            { UIViewType.PrintPurchasesPrinting, "SalesAndPurchases.PrintPurchasesPrintingController" },
            { UIViewType.PrintReceipts, "Sales.PrintReceiptsController" },
            { UIViewType.PrintReceiptsAdvancedFilters, "Sales.PrintReceiptsAdvancedFiltersController" },
            { UIViewType.PrintReceiptsEmail, "Sales.PrintReceiptsEmailController" },
            { UIViewType.PrintReceiptsPrinting, "Sales.PrintReceiptsPrintingController" },
            { UIViewType.PrintStatements, "Sales.PrintStatementsController" },
            { UIViewType.PrintStatementsAdvancedFilters, "Sales.PrintStatementsAdvancedFiltersController" },
            { UIViewType.PrintStatementsEmail, "Sales.PrintStatementsEmailController" },
            { UIViewType.PrintStatementsPrinting, "Sales.PrintStatementsPrintingController" },
            { UIViewType.PrintSuperannuationChoice, "Payroll.PrintSuperannuationChoiceController" },
            { UIViewType.PrintSuperannuationChoiceAdvancedFilters, "Payroll.PrintSuperannuationChoiceAdvancedFiltersController" },
            { UIViewType.PrintTaxablePayment, "Purchases.PrintTaxablePaymentController" },
            { UIViewType.ProcessPayment_PrepareElectronicPayments, "Banking.PrepareElectronicPaymentsController" },
            { UIViewType.ProcessPayroll, "Payroll.ProcessPayroll.ARLive.ProcessPayrollController" },
            { UIViewType.ProcessPayroll_PayEmployee, "Payroll.ProcessPayroll.ARLive.PayEmployeeTemplateController" },
            { UIViewType.ProcessPayroll_ProcessPayments, "Payroll.ProcessPayroll.ARLive.ProcessPaymentsController" },
            { UIViewType.ProcessPayroll_SelectEditEmployeesPay, "Payroll.ProcessPayroll.ARLive.SelectEditEmployeesPayController" },
            { UIViewType.ProcessPayroll_SelectPayPeriod, "Payroll.ProcessPayroll.ARLive.SelectPayPeriodController" },
            { UIViewType.Product_Category, "Category.CategoryController" },
            { UIViewType.PurchaseBill, "Purchases.EnterPurchasesController" },
            { UIViewType.PurchaseOrder, "Purchases.EnterPurchasesOrderController" },
            { UIViewType.PurchaseReceiveItemsView, "Purchases.EnterReceiveItemsController" },
            { UIViewType.PurchaseRegister, "Purchases.PurchaseBillController" },
            { UIViewType.PurchaseEventRecap, "CashTransactions.PurchaseEventRecapController" },
            { UIViewType.PurchaseHelperRecap, "CashTransactions.PurchaseHelperRecapController" },
            { UIViewType.PurchaseOrderRecap, "CashTransactions.PurchaseOrderRecapController" },
            { UIViewType.PurchaseOrderReceiveItemRecap, "CashTransactions.PurchaseOrderReceiveItemRecapController" },
            { UIViewType.Purchases_PrintFinanceCharge, "Purchases.PrintFinanceChargeController" },
            { UIViewType.PurchasesLinkedAccounts, "Setup.PurchasesLinkedAccountsController" },
            { UIViewType.ReceivableAnalysis, "Cards.AgedReceivableAnalysisController" },
            { UIViewType.ReceiveMoney, "Banking.ReceiveMoneyController" },
            { UIViewType.ReceiveMoneyHelperRecap, "CashTransactions.ReceiveMoneyHelperRecapController" },
            { UIViewType.ReceiveMoneyRecap, "CashTransactions.ReceiveMoneyRecapController" },
            { UIViewType.ReceivePayment, "Sales.ReceivePaymentController" },
            { UIViewType.ReceivePaymentHelperRecap, "CashTransactions.ReceivePaymentHelperRecapController" },
            { UIViewType.ReceivePaymentRecap, "CashTransactions.ReceivePaymentRecapController" },
            { UIViewType.ReceiveRefundRecap, "CashTransactions.ReceiveRefundRecapController" },
            { UIViewType.Reconcile, "Banking.ReconcileAccountsController" },
            { UIViewType.RecordJournal, "RecordJournal.RecordJournalController" },
            { UIViewType.RecordJournalRecap, "CashTransactions.RecordJournalRecapController" },
            { UIViewType.RecurringPurchasesList, "ToDoList.RecurringPurchasesListController" },
            { UIViewType.RecurringTransactions, "RecurringTransactions.RecurringTransactionsController" },
            { UIViewType.RecurringTransactionSchedule, "RecurringTransactions.RecurringTransactionScheduleController" },
            { UIViewType.RecurringTransactionScheduleCashPaymentEvent, "RecurringTransactions.RecurringTransactionScheduleControllerCashPaymentEvent" },
            { UIViewType.RecurringTransactionScheduleCashReceiptEvent, "RecurringTransactions.RecurringTransactionScheduleControllerCashReceiptEvent" },
            { UIViewType.RecurringTransactionScheduleGeneralAccountingEvent, "RecurringTransactions.RecurringTransactionScheduleControllerGeneralAccountingEvent" },
            { UIViewType.RecurringTransactionScheduleList, "RecurringTransactions.RecurringTransactionScheduleListController" },
            { UIViewType.RecurringTransactionSchedulePurchaseEvent, "RecurringTransactions.RecurringTransactionScheduleControllerPurchaseEvent" },
            { UIViewType.RecurringTransactionSchedulePurchaseOrder, "RecurringTransactions.RecurringTransactionScheduleControllerPurchaseOrder" },
            { UIViewType.RecurringTransactionSchedulePurchaseQuote, "RecurringTransactions.RecurringTransactionScheduleControllerPurchaseQuote" },
            { UIViewType.RecurringTransactionScheduleSaleEvent, "RecurringTransactions.RecurringTransactionScheduleControllerSaleEvent" },
            { UIViewType.RecurringTransactionScheduleSaleOrder, "RecurringTransactions.RecurringTransactionScheduleControllerSaleOrder" },
            { UIViewType.RecurringTransactionScheduleSaleQuote, "RecurringTransactions.RecurringTransactionScheduleControllerSaleQuote" },
            { UIViewType.RecurringTransactionScheduleTransferMoney, "RecurringTransactions.RecurringTransactionScheduleControllerTransferMoney" },
            { UIViewType.RecurringTransactionSearch, "RecurringTransactions.RecurringTransactionSearchController" },
            { UIViewType.RecurringTransactionsList, "ToDoList.RecurringTransactionsListController" },
            { UIViewType.ReferralSource, "SalesAndPurchases.ReferralSourceController" },
            { UIViewType.ReferralSourceList, "SalesAndPurchases.ReferralSourceListController" },
            { UIViewType.RefundFromSupplier, "Purchases.SettleReturnsAndDebitsController" },
            { UIViewType.RefundToCustomer, "Sales.PayRefundController" },
            { UIViewType.RegisterAccount, "Banking.RegisterAccountController" },
            { UIViewType.RemindAssignUserRoles, "Users.RemindAssignUserRolesController" },
            { UIViewType.Reminders, "ToDoList.RemindersController" },
            { UIViewType.RemotePasswordPrompt, "DatabaseSelection.RemotePasswordPromptController" },
            { UIViewType.ReportBatches, "Reporting.ReportBatchesController" },
            { UIViewType.ReportBatchesList, "Reporting.ReportBatchesListController" },
            { UIViewType.Restore, "BackupRestore.RestoreController" },
            { UIViewType.RestorePassword, "BackupRestore.RestorePasswordController" },
            { UIViewType.ReviewPaySlips, "Payroll.ReviewPaySlipsController" },
            { UIViewType.ReviewReportableTransactions, "Purchases.ReviewReportableTransactionsController" },
            { UIViewType.SaleEventRecap, "CashTransactions.SaleEventRecapController" },
            { UIViewType.SaleHelperRecap, "CashTransactions.SaleHelperRecapController" },
            { UIViewType.SaleInvoice, "Sales.EnterSalesController" },
            { UIViewType.SaleOrderRecap, "CashTransactions.SaleOrderRecapController" },
            { UIViewType.SaleInvoiceView, "Sales.EnterSalesInvoiceController" },
            { UIViewType.SaleOrderView, "Sales.EnterSalesOrderController" },
            { UIViewType.SaleQuoteView, "Sales.EnterSalesQuoteController" },
            { UIViewType.SalesAndPurchasesPrintReceipts, "SalesAndPurchases.SalesAndPurchasesPrintReceiptsController" },
            { UIViewType.SalesLinkedAccounts, "Setup.SalesLinkedAccountsController" },
            { UIViewType.SalesNumbering, "Setup.SalesNumberingController" },
            { UIViewType.SalesRegister, "Sales.SalesRegisterController" },
            { UIViewType.SaleInvoiceList, "Sales.SaleInvoiceController" },
            { UIViewType.Sales_PrintFinanceCharge, "Sales.PrintFinanceChargeController" },
            { UIViewType.SendToAccountant, "SendToAccountant.SendToAccountantController" },
            { UIViewType.SentEmailLog, "SmartEmail.SentEmailLogController" },
            { UIViewType.SetItemPricesList, "InventoryItems.SetItemPricesListController" },
            { UIViewType.SetItemPricesShortcut, "InventoryItems.SetItemPricesShortcutController" },
            { UIViewType.SettlePurchaseReturnRecap, "CashTransactions.SettlePurchaseReturnRecapController" },
            { UIViewType.SettleSaleReturnRecap, "CashTransactions.SettleSaleReturnRecapController" },
            { UIViewType.ShippingMethod, "SalesAndPurchases.ShippingMethodController" },
            { UIViewType.ShippingMethodList, "SalesAndPurchases.ShippingMethodListController" },
            { UIViewType.SingleTimesheet, "Timesheet.TimesheetEntryController" },
            { UIViewType.SingleTouchPayroll, "Payroll.SingleTouchPayrollController" },
            { UIViewType.SingleTouchPayroll_PayEventErrorDetail, "Payroll.ProcessPayroll.ARLive.SingleTouchPayrollDataValidationController" },
            { UIViewType.SingleTouchPayrollLanding, "Payroll.SingleTouchPayrollLandingController" },
            { UIViewType.SingleTouchPayrollReadinessCheckView, "Payroll.SingleTouchPayrollReadinessCheckController" },
            { UIViewType.SpendMoney, "Banking.SpendMoneyController" },
            { UIViewType.SpendMoneyHelperRecap, "CashTransactions.SpendMoneyHelperRecapController" },
            { UIViewType.SpendMoneyRecap, "CashTransactions.SpendMoneyRecapController" },
            { UIViewType.SplitPayments, "Sales.SplitPaymentsController" },
            { UIViewType.StatePayrollTax, "Setup.StatePayrollTaxController" },
            { UIViewType.SuperannuationDeductionAfterTaxPayrollCategory, "Payroll.PayrollCategories.SuperannuationDeductionAfterTaxPayrollCategoryController" },
            { UIViewType.SuperannuationDeductionBeforeTaxPayrollCategory, "Payroll.PayrollCategories.SuperannuationDeductionBeforeTaxPayrollCategoryController" },
            { UIViewType.SuperannuationExpensePayrollCategory, "Payroll.PayrollCategories.SuperannuationExpensePayrollCategoryController" },
            { UIViewType.SuperannuationFundDetail, "Payroll.ARLive.SuperannuationFundDetailController" },
            { UIViewType.SuperannuationFundList, "Payroll.SuperannuationFundListController" },
            { UIViewType.SuperannuationPayrollCategory, "Payroll.PayrollCategories.SuperannuationPayrollCategoryController" },
            { UIViewType.SuperannuationPayrollCategoryDetail, "Payroll.PayrollCategories.SuperannuationPayrollCategoryDetailController" },
            { UIViewType.SuperRateChangeAssistant, "Payroll.SuperRateChangeAssistant.SuperRateChangeAssistantController" },
            { UIViewType.SupplierBalances, "Setup.SupplierBalancesController" },
            { UIViewType.SupplierHistory, "Cards.SupplierHistoryController" },
            { UIViewType.SupplierRefundDetails, "Cards.SupplierRefundDetailsController" },
            { UIViewType.SyncDownOnlineCompanyFile, "Sync.SyncDownOnlineCompanyFileProgressBarController" },
            { UIViewType.TabPrepareElectronicPayments, "Banking.PrepareElectronicPaymentsController" },
            { UIViewType.TaxCode, "TaxCodes.TaxCodeController" },
            { UIViewType.TaxCodeList, "TaxCodes.TaxCodeListController" },
            { UIViewType.TaxInformation, "Banking.TaxInformationController" },
            { UIViewType.TaxesPayrollCategory, "Payroll.PayrollCategories.TaxesPayrollCategoryController" },
            { UIViewType.TaxesPayrollCategoryDetail, "Payroll.PayrollCategories.TaxesPayrollCategoryDetailController" },
            { UIViewType.TerminationDetails, "Cards.EmployeePayroll.TerminationDetailsController" },
            { UIViewType.TimeBillingCustomersList, "TimeBilling.TimeBillingInvoice.TimeBillingCustomersList" },
            { UIViewType.ToDoList, "ToDoList.ToDoListController" },
            { UIViewType.TransactionDate, "ToDoList.TransactionDateController" },
            { UIViewType.TransactionExchangeRate, "Currency.TransactionExchangeRateController" },
            { UIViewType.TransactionJournal, "CashTransactions.TransactionJournalController" },
            { UIViewType.TransferMoney, "Accounts.TransferMoneyController" },
            { UIViewType.TransferMoneyRecap, "CashTransactions.TransferMoneyRecapController" },
            { UIViewType.UACUserDetails, "Users.UAC.UACUserDetailsController" },
            { UIViewType.UACUserSelection, "Users.UAC.UACUserSelectionController" },
            { UIViewType.UnmatchedStatementTransactions, "Banking.UnmatchedStatementTransactionsController" },
            { UIViewType.UnsettledPurchaseBill, "Purchases.EnterPurchasesController" },
            { UIViewType.UnsettledSaleInvoice, "Sales.EnterSalesController" },
            { UIViewType.UpdateDownload, "Update.UpdateDownloadController" },
            { UIViewType.UpdateNotify, "Update.UpdateNotifyController" },
            { UIViewType.UploadFileToCloud, "Upload.UploadLocalCompanyFileController" },
            { UIViewType.UploadOfflineFile, "Upload.UploadOfflineFileController" },
            { UIViewType.User, "Users.UserController" },
            { UIViewType.UserAccess, "Users.UAC.UACUserSelectionController" },
            { UIViewType.UserActivation, "ActivationAndConfirmation.ActivationController" },
            { UIViewType.UserConfirmation, "ActivationAndConfirmation.ConfirmationController" },
            { UIViewType.UserLogin, "Users.UserLoginController" },
            { UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN, "LockScreen.LockScreenController" },
            { UIViewType.VerifyBankAccount, "Payroll.ARLive.VerifyBankAccountController" },
            { UIViewType.WagesPayrollCategory, "Payroll.PayrollCategories.WagesPayrollCategoryController" },
            { UIViewType.Welcome, "Welcome.WelcomeController" },
        };

        /// <summary>What a dialog answers when it is closed without a choice, where that is not a dialog result.</summary>
        private static readonly Dictionary<UIViewType, object> CancelAnswers = new Dictionary<UIViewType, object>
        {
            { UIViewType.FileApplication_ActivationWizard, UI.Model.Facades.ActivationAndConfirmation.ActivationOptions.Cancel },
            { UIViewType.FileApplication_ConfirmationWizard, UI.Model.Facades.ActivationAndConfirmation.ConfirmationOptions.Cancel },
            { UIViewType.CompanyFileUpdating, UI.Controllers.Sync.CheckoutFault.None },
            { UIViewType.DownloadCompanyFile, UI.Controllers.Sync.CheckoutFault.None },
            { UIViewType.UploadFileToCloud, null },
            { UIViewType.ImportBankFeedEducation, null },
            { UIViewType.UserActivation, UI.Model.Facades.ActivationAndConfirmation.ActivationOptions.Cancel },
            { UIViewType.UserConfirmation, UI.Model.Facades.ActivationAndConfirmation.ConfirmationOptions.Cancel },
        };

        /// <summary>The screens whose controller reads a recorded transaction (its CanReverse, a deposit's ReadOnlyPrepareBankDeposit) only when opened in another mode than for editing: that mode.</summary>
        private static readonly Dictionary<UIViewType, EditMode> RecordedModes = new Dictionary<UIViewType, EditMode>
        {
            { UIViewType.TabPrepareElectronicPayments, EditMode.View },
            { UIViewType.PayEmployees, EditMode.Read },
            { UIViewType.BankDeposit, EditMode.View },
        };

        /// <summary>The dialogs that only ask a question: what each asks, and what it answers for Yes and for No.</summary>
        private static readonly Dictionary<UIViewType, (string Text, DialogResult Yes, DialogResult No)> Questions = new Dictionary<UIViewType, (string, DialogResult, DialogResult)>
        {
            { UIViewType.SuperRateChangeDialog, ("The superannuation guarantee rate has changed. Update the rates of the superannuation categories now? (No: keep them and do not ask again)", DialogResult.OK, DialogResult.Ignore) },
        };

        /// <summary>The dialogs that only tell the user something: what each tells.</summary>
        private static readonly Dictionary<UIViewType, string> Notices = new Dictionary<UIViewType, string>
        {
            { UIViewType.FlareInformSetDefaultSuperFundModal, "The business has no default superannuation fund. Choose one in the payroll settings, so that an employee who names no fund while onboarding is paid into it." },
        };

        /// <summary>Record screens that open on a new record when nothing is chosen (the Screens menu, the Command Centre).</summary>
        private static readonly UIViewType[] NewRecordScreens =
        {
            UIViewType.Account, UIViewType.BuildAssemblies, UIViewType.CombineAccounts, UIViewType.CombineCards, UIViewType.CombineTaxCodes, UIViewType.Currency, UIViewType.ImportExport, UIViewType.Job, UIViewType.Location, UIViewType.MigrateMyoFile, UIViewType.MoveItem, UIViewType.TaxCode,
            UIViewType.ActivitySlip, UIViewType.BankDeposit, UIViewType.PayrollLiabilities, UIViewType.PurchaseOrder, UIViewType.PurchaseReceiveItemsView, UIViewType.Purchases_EnterNewQuote, UIViewType.SaleOrderView, UIViewType.SaleQuoteView, UIViewType.TabPrepareElectronicPayments,
            UIViewType.AccountPaySpendMoneyOut, UIViewType.Activity, UIViewType.Card, UIViewType.Comment, UIViewType.DeductionPayrollCategoryDetail, UIViewType.EmploymentClassification, UIViewType.EntitlementDetail,
            UIViewType.ExpensePayrollCategoryDetail, UIViewType.HourlyWagesPayrollCategory, UIViewType.InventoryAdjustment, UIViewType.InventoryItem, UIViewType.JournalTransaction, UIViewType.PayBill, UIViewType.PaySuperannuation, UIViewType.PaymentMethod,
            UIViewType.PurchaseBill, UIViewType.PurchaseBillView, UIViewType.ReceiveMoney, UIViewType.ReceivePayment, UIViewType.RecordJournal, UIViewType.ReferralSource, UIViewType.SaleInvoice, UIViewType.SaleInvoiceView,
            UIViewType.ShippingMethod, UIViewType.SpendMoney, UIViewType.SuperannuationFundDetail, UIViewType.TaxesPayrollCategoryDetail, UIViewType.TransferMoney, UIViewType.HistoricalSale, UIViewType.HistoricalPurchase,
            UIViewType.Product_Category, UIViewType.PaySuperannuationModal, UIViewType.SuperannuationDeductionAfterTaxPayrollCategory, UIViewType.SuperannuationDeductionBeforeTaxPayrollCategory, UIViewType.SuperannuationExpensePayrollCategory,
            UIViewType.ReportBatches,
        };

        /// <summary>Screens of the company's one record (its details, preferences, payroll settings and the setup assistant's pages, wizards over them; the steps of its one pay run) that open on it when nothing is chosen.</summary>
        private static readonly UIViewType[] CompanyRecordScreens =
        {
            UIViewType.BASInformation, UIViewType.BusinessCalendar, UIViewType.ChangeSerialNumber, UIViewType.CompanyInfo, UIViewType.ESABaseCreditTerm, UIViewType.ESACustomise, UIViewType.ESAPayrolls, UIViewType.ESAPreferences, UIViewType.ESAPurchase,
            UIViewType.ExportForms, UIViewType.GeneralPreferences, UIViewType.ImportForms, UIViewType.Preferences, UIViewType.PreferencesEmail, UIViewType.SalesNumbering, UIViewType.SendToAccountant,
            UIViewType.GeneralPayrollInfo, UIViewType.NewGeneralPayrollInfo, UIViewType.ProcessPayroll_SelectPayPeriod, UIViewType.ProcessPayroll_SelectEditEmployeesPay, UIViewType.ProcessPayroll_ProcessPayments,
        };

        /// <summary>The company's setup screens, refused to a user whose one role is Restricted (the main window controller's check).</summary>
        private static readonly UIViewType[] RestrictedScreens = { UIViewType.CompanyInfo, UIViewType.ManageRoles, UIViewType.UACUserSelection, UIViewType.UserAccess };

        /// <summary>The helpers a screen takes as its parameters, given when it is opened with none (the lock screen's sign-in, report windows and telemetry tracker; the Command Centre's as the main window gives them).</summary>
        private static readonly Dictionary<UIViewType, Func<IUIContext, object[]>> ScreenHelpers = new Dictionary<UIViewType, Func<IUIContext, object[]>>
        {
            { UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN, c => new object[] { new IdamAuthenticator(IdamClient.Instance, c), new RF.Framework.ReportFactoryWrapper(), new UI.Framework.Utilities.Telemetry.TelemetryTracker(c.CloudContext.HuxleyVersion, c.Config.IsTelemetryEnabled) } },
            { UIViewType.CommandCentre, c => new object[] { UI.Controllers.CommandCentre.CommandCentreTabType.Accounts, new DateTimeProvider(), new RF.Framework.ReportFactoryWrapper(), new BrowserUtility() } },
        };

        /// <summary>Screens that open only on what the screen opening them passes, with what each needs and where from; the Screens menu does not offer them.</summary>
        public static readonly IReadOnlyDictionary<UIViewType, string> OpenedFromParent = new Dictionary<UIViewType, string>
        {
            { UIViewType.AccountPayableInvoice, "the document a new bill is made with, from the In Tray" },
            { UIViewType.AgedPayableAnalysis, "the card's id, from the card it analyses" },
            { UIViewType.BackOrderList, "the action and the back orders, from the sale" },
            { UIViewType.BASLinkFormSelection, "the activity statement forms to choose from, from BAS Link" },
            { UIViewType.BankingAndDepositAdjustment, "the calling screen and its reconciliation header or deposit, from either" },
            { UIViewType.BuildItemRecap, "the transaction to recap, from its screen" },
            { UIViewType.CardBuyingDetails, "the supplier's card, from the card" },
            { UIViewType.CardJob, "the customer's card whose jobs it lists, from the card" },
            { UIViewType.CardPaymentDetailsCustomer, "the customer's card, from the card" },
            { UIViewType.CardPaymentDetailsEmployee, "the employee's card, from the card" },
            { UIViewType.CardSellingDetails, "the customer's card, from the card" },
            { UIViewType.CheckInCompanyFile, "the online company file's id, from the file being checked in" },
            { UIViewType.ChooseSchedulePayments, "the kind of schedule chosen, from an online file's invoice" },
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
            { UIViewType.CustomerCreditAndHold, "the customer's card whose credit limit and hold it sets, from the card" },
            { UIViewType.CustomerHistory, "the customer's card, from the card" },
            { UIViewType.CustomerReimburse, "the customer's card id, from the sale that reimburses its expenses" },
            { UIViewType.DepositSchedule, "the invoice's total, dates and schedules, from an online file's invoice" },
            { UIViewType.DownloadCompanyFile, "the online company file, the local file name and whether to check it out, from the check-out" },
            { UIViewType.DuplicateFileName, "the proposed company file name, from the check-out" },
            { UIViewType.Email, "the form, card and saved sale to e-mail, from the sale or purchase screen" },
            { UIViewType.EmployeeReviewAndComplete, "the employee card, its payroll details and the onboarding journey category" },
            { UIViewType.EmployeeSelectPayCategories, "the employee and the pay run's categories, from the employee's pay" },
            { UIViewType.HistoricalPurchaseRecap, "the transaction to recap, from its screen" },
            { UIViewType.HistoricalSaleRecap, "the transaction to recap, from its screen" },
            { UIViewType.ImportBankFeedEducation, "the account and the file chosen on the import screen" },
            { UIViewType.InProductMessaging, "the product message to show" },
            { UIViewType.InventoryAdjustmentRecap, "the transaction to recap, from its screen" },
            { UIViewType.InvoiceSummaryList, "the customer (its slip summary or id), as chosen on the time billing customers list" },
            { UIViewType.JobReimburse, "the customer's card id, from the sale that reimburses its jobs" },
            { UIViewType.JournalTransactions, "the transaction to recap, from the pay superannuation screen" },
            { UIViewType.LeaveTrackingInfo, "the hourly line and the pay period, from the employee's pay" },
            { UIViewType.LibraryBrowser, "what to do with the file chosen" },
            { UIViewType.MatchTransaction, "the account and the statement line, from the unmatched statement lines" },
            { UIViewType.MSuperAuthorisation, "the sign-in settings and the super batch to authorise, from the payment's Authorise Payment" },
            { UIViewType.NewCompanyFile, "the new file's settings, answered to the File menu" },
            { UIViewType.OutlookSyncSettings, "the card type to synchronise, from the Outlook synchronisation warning" },
            { UIViewType.OutlookSynchronisation, "the settings screen and the card type, from the Outlook synchronisation settings" },
            { UIViewType.PayBillRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayEmployeeBankingDetails, "the recorded pay's split, net pay, employee and read-only flag, from the older pay employee screen" },
            { UIViewType.PayEmployeeJobSelection, "the line of the recorded pay, from the older pay employee screen" },
            { UIViewType.PayEmployeeLeaveTrackingInfo, "the recorded pay and its hourly line, from the older pay employee screen" },
            { UIViewType.PayEmployeeRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayEmployeeTemplateProperties, "the employee's pay whose bank accounts are set, from the employee's pay" },
            { UIViewType.PayEmployeeTemplateRecapTransaction, "the transaction to recap, from its screen" },
            { UIViewType.PayLiabilitiesRecap, "the transaction to recap, from its screen" },
            { UIViewType.PayRefundRecap, "the transaction to recap, from its screen" },
            { UIViewType.PaySuperannuationRecap, "the transaction to recap, from its screen" },
            { UIViewType.PaymentDetails, "the payment details action" },
            { UIViewType.PaymentOptions, "the payment options and template mode, from an invoice's online payments" },
            { UIViewType.PaymentScheduleEdit, "the invoice's schedules, total and dates, from an online file's invoice" },
            { UIViewType.PayrollJobAllocationForm, "the pay line whose jobs are allocated, from the employee's pay" },
            { UIViewType.ProcessPayroll_PayEmployee, "the pay run, the employee's pay and the reference data (ProcessPayrollArgs), from the employees' pays of the pay run" },
            { UIViewType.PurchaseEventRecap, "the transaction to recap, from its screen" },
            { UIViewType.PurchaseOrderRecap, "the transaction to recap, from its screen" },
            { UIViewType.PurchaseOrderReceiveItemRecap, "the transaction to recap, from its screen" },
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
            { UIViewType.SettlePurchaseReturnRecap, "the transaction to recap, from its screen" },
            { UIViewType.SettleSaleReturnRecap, "the transaction to recap, from its screen" },
            { UIViewType.SpendMoneyRecap, "the transaction to recap, from its screen" },
            { UIViewType.SplitPayments, "the part payments survey, from an invoice's online payments" },
            { UIViewType.SupplierHistory, "the supplier's card, from the card" },
            { UIViewType.TaxInformation, "the transaction whose tax it shows, from its screen" },
            { UIViewType.TransferMoneyRecap, "the transaction to recap, from its screen" },
            { UIViewType.UnmatchedStatementTransactions, "the account and the imported statement lines, from the reconciliation" },
            { UIViewType.UnsettledPurchaseBill, "the recorded bill, from a list of transactions" },
            { UIViewType.UnsettledSaleInvoice, "the recorded invoice, from a list of transactions" },
            { UIViewType.UpdateDownload, "the update on offer and its download manager, from the update check" },
            { UIViewType.UpdateNotify, "the update on offer and the company file's update context, from the update check" },
            { UIViewType.UploadFileToCloud, "the company file to upload, from the main window" },
            { UIViewType.Welcome, "the recent files list and the application, from the main window" },
            { UIViewType.ExpenseExemptions, "the deduction's exempt categories, from the deduction category" },
            { UIViewType.LinkedEmployees, "the category's linked employees, from the payroll category" },
            { UIViewType.TerminationDetails, "the employee's termination details, from the employee's payroll details" },
            { UIViewType.ApplySaleReturn, "the customer credit to apply, from the sales register" },
            { UIViewType.RefundToCustomer, "the customer credit to refund, from the sales register" },
            { UIViewType.ApplyPurchaseReturn, "the supplier debit to apply, from the purchases register" },
            { UIViewType.RefundFromSupplier, "the supplier debit to refund, from the purchases register" },
            { UIViewType.SuperannuationPayrollCategoryDetail, "the kind of super category (its contribution basis), from the superannuation categories list" },
            { UIViewType.BankFeedRule, "the kind of rule, from the bank feed rules list" },
            { UIViewType.EmployeePayrollDetails, "the employee, from the employee's card" },
        };

        /// <summary>What a screen opened on nothing chosen takes in place of its opener's parameters: the Outlook synchronisation warning, the customers (another kind is chosen on the synchronisation); a new card, a customer (another kind is picked on it).</summary>
        private static readonly Dictionary<UIViewType, object[]> NothingChosenParameters = new Dictionary<UIViewType, object[]>
        {
            { UIViewType.OutlookSynchronisationWarning, new object[] { null, API.Entities.CardType.Customer } },
            { UIViewType.Card, new object[] { API.Entities.CardType.Customer } },
        };

        /// <summary>
        /// The MDI parent of every non-dialog screen, the default owner of dialogs, and the source
        /// of the caption for every alert shown here; WaitAnimation also rewrites its title.
        /// </summary>
        private readonly Form _mainWindow;
        /// <summary>
        /// Called by GetNewContext with this presenter and the view type; Program passes
        /// UIContextFactory.Create, which reads ActiveCompanyFile and SignInContext back from this
        /// presenter.
        /// </summary>
        private readonly Func<UIViewPresenter, UIViewType, IUIContext> _contextFactory;
        /// <summary>
        /// Every form CreateView or ShowInPlaceOf made and that is still open; Keep removes a form
        /// when it closes or is disposed. All the open-screen queries below read only this list,
        /// not the main window's MDI children.
        /// </summary>
        private readonly List<Form> _views = new List<Form>();
        /// <summary>
        /// Forms hidden by HideAllModalsExcept, kept so ShowHiddenModals can show them again; the
        /// list is cleared when they are shown.
        /// </summary>
        private readonly List<Form> _hiddenModals = new List<Form>();
        /// <summary>
        /// Held as object, so a value that is not an IUICompanyFile still counts as an open file
        /// for MainContext, while ActiveCompanyFile reads it as null.
        /// </summary>
        private object _activeCompanyFile;
        /// <summary>
        /// Lazily made main context. SetActiveCompanyFile disposes and clears it, so the next read
        /// of MainContext builds a new one over the file then active.
        /// </summary>
        private IUIContext _mainContext;
        /// <summary>
        /// Only the most recent wait animation; EndWorkingScreen disposes this one alone.
        /// </summary>
        private WaitAnimation _waitAnimation;

        /// <summary>
        /// Only stores its arguments. The application is given afterwards through SetApplication,
        /// and no context is made until a file is active and one is asked for.
        /// </summary>
        public UIViewPresenter(Form mainWindow, Func<UIViewPresenter, UIViewType, IUIContext> contextFactory)
        {
            _mainWindow = mainWindow;
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Raised at the end of every SetActiveCompanyFile, also when the file closes (null) and
        /// when RefreshActiveCompanyFile sets the same file again.
        /// </summary>
        public event EventHandler ActiveCompanyFileChanged;

        /// <summary>Where the main window and the screens tell and ask the user things.</summary>
        public IMessageBoxAlert MessageBoxAlert { get; set; } = new MessageBoxAlert();

        /// <summary>
        /// Null when no file is active or when the stored file is not an IUICompanyFile.
        /// </summary>
        public IUICompanyFile ActiveCompanyFile => _activeCompanyFile as IUICompanyFile;

        /// <summary>
        /// Set by InvokeForceCompanyLogout and cleared again only when a non-null file becomes
        /// active, so it still reads true while listeners of the closing handle the change.
        /// </summary>
        public bool IsForcedCompanyLogout { get; private set; }

        /// <summary>
        /// Reading this builds the main context when a file is open and none is cached yet; it is
        /// null when no file is active.
        /// </summary>
        public IUIProductProfile ProductProfile => MainContext?.ProductProfile;

        /// <summary>The context of the main window over the active company file.</summary>
        public IUIContext MainContext => _mainContext ?? (_activeCompanyFile == null ? null : _mainContext = GetNewContext(UIViewType.CSMDIParent));

        /// <summary>
        /// All mapped view types, including those whose controller class is not found, for which
        /// GetControllerType answers null.
        /// </summary>
        public static IEnumerable<UIViewType> ViewTypes => ControllerNames.Keys;

        /// <summary>
        /// Null for a view type with no entry in ControllerNames, and also when the named class
        /// does not exist in this assembly; CreateView then tells the user the screen is not
        /// available.
        /// </summary>
        public static Type GetControllerType(UIViewType viewType)
        {
            return ControllerNames.TryGetValue(viewType, out string name) ? typeof(UIViewPresenter).Assembly.GetType(ControllerNamespace + name) : null;
        }

        /// <summary>Makes the given company file the active one (null closes it) and tells listeners.</summary>
        public void SetActiveCompanyFile(object companyFile)
        {
            // Compared by reference: only a different file drops the sign-in, so refreshing the
            // same file keeps the user signed in.
            if (companyFile != _activeCompanyFile)
            {
                SignInContext = null;
            }
            (_mainContext as IDisposable)?.Dispose();
            // Disposed just above and cleared, so MainContext builds a new context over the file
            // being set instead of reusing one over the old file.
            _mainContext = null;
            // Stored before any context is made below, because the context factory reads
            // ActiveCompanyFile from this presenter.
            _activeCompanyFile = companyFile;
            if (companyFile != null)
            {
                // Opening a file ends any forced logout.
                IsForcedCompanyLogout = false;
                // The onboarding and payroll launch helpers serve the screens of the file now open.
                var session = GetNewContext(UIViewType.CSMDIParent);
                // The helpers are set up again on every call with a file, including a refresh of
                // the same file, each time on a new session.
                FlareHelper.InitializeFlareUtility(this, session, new IdamAuthenticator(IdamClient.Instance, session));
                UI.Controllers.Payroll.PayrollLaunchUtility.InitializePayrollLaunchUtility(this, session);
            }
            // Raised only after the file, contexts and helpers are settled, so listeners see the
            // new state; with null it tells them no file is active.
            ActiveCompanyFileChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The session the user signed in to the active company file on, through the Login screen.</summary>
        public IUIContext SignInContext { get; set; }

        /// <summary>
        /// Set once through SetApplication. Program sets it before the main window's controller is
        /// made, and that controller is given this value.
        /// </summary>
        public IUIApplication Application { get; private set; }

        public void SetApplication(IUIApplication application)
        {
            Application = application;
        }

        /// <summary>
        /// Each call makes a new context. For Login and UserLogin the factory also replaces
        /// SignInContext, so asking for one of those signs the user out of the previous sign-in
        /// context.
        /// </summary>
        public IUIContext GetNewContext(UIViewType viewType)
        {
            return _contextFactory(this, viewType);
        }

        /// <summary>
        /// Opens a screen with no refresh callback and a new context.
        /// </summary>
        public void ShowUIView(UIViewType viewType, EntityInfo entityInfo)
        {
            ShowUIView(viewType, entityInfo, null);
        }

        /// <summary>
        /// Opens a screen with no given context, so CreateView makes a new one for it.
        /// </summary>
        public void ShowUIView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod)
        {
            ShowUIView(viewType, entityInfo, refreshMethod, null);
        }

        /// <summary>A screen shown in the session given (a card's part in its card's session), or in a new one for none.</summary>
        public void ShowUIView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod, IUIContext context)
        {
            // Built as a non-dialog. Null when the screen is unmapped or refused, when
            // initialisation failed, or when its CanLoad check said no. In the first three cases
            // the user has already been told or the controller handled the failure.
            var view = CreateView(viewType, entityInfo, refreshMethod, context, false);
            if (view == null)
            {
                return;
            }
            // Closed, a screen gives back the one it was opened from (a receipt its recap), as Windows does; Mono brings forward the first screen opened.
            var opener = _mainWindow.ActiveMdiChild;
            // Reactivates the opener only if it is still alive and visible, so a screen hidden by
            // HideAllModalsExcept is not brought back this way.
            view.FormClosed += (sender, e) => { if (opener != null && !opener.IsDisposed && opener.Visible) opener.Activate(); };
            // Set before Show, so the view opens inside the main window rather than as a top-level
            // window.
            view.MdiParent = _mainWindow;
            try
            {
                // Show raises the form's load, where the screen binds its record or list, so
                // failures there surface here.
                view.Show();
            }
            catch (Exception ex)
            {
                // A screen that fails as it opens (binding its record or list) is closed, so the next one opens.
                view.Dispose();
                // Disposing also takes the view out of the tracked list through the handler Keep
                // added, so HasFormsOpen no longer counts it.
                MessageBoxAlert.Show(MessageBoxAlertType.Error, ex.Message, _mainWindow.Text);
            }
        }

        /// <summary>
        /// Opens with an empty EntityInfo, no owner and no refresh callback, so the dialog is owned
        /// by the main window.
        /// </summary>
        public object ShowUIViewDialog(UIViewType viewType)
        {
            return ShowUIViewDialog(viewType, EntityInfo.Empty, null, null);
        }

        /// <summary>
        /// Opens the dialog on the given entity, owned by the main window.
        /// </summary>
        public object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo)
        {
            return ShowUIViewDialog(viewType, entityInfo, null, null);
        }

        /// <summary>
        /// Same as the four-argument overload, with the refresh callback given first; no owner.
        /// </summary>
        public object ShowUIViewDialog(BeginNotificationRefreshMethod refreshMethod, UIViewType viewType, EntityInfo entityInfo)
        {
            return ShowUIViewDialog(viewType, entityInfo, null, refreshMethod);
        }

        /// <summary>
        /// The only overload that takes a context. It goes straight to ShowDialog, so the question
        /// and notice dialogs handled by the virtual overload are not consulted here.
        /// </summary>
        public object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, IUIContext context)
        {
            // Only when the first parameter is the action itself; otherwise a progress view type
            // is shown like any other dialog.
            if ((viewType == UIViewType.BackupProgressView || viewType == UIViewType.ReportProgressPopup) && entityInfo?.Parameters?.FirstOrDefault() is UI.Controllers.BackupRestore.IReportProgressController action)
            {
                // A progress dialog runs the action of the screen that opened it and answers how it ended: done, or what failed.
                try
                {
                    // Runs on the calling thread and shows no window, so the caller waits until
                    // the action ends.
                    action.PerformAction(entityInfo, null);
                    return UI.Framework.Enums.BackupRestoreResult.Succeeded;
                }
                catch (Exception ex)
                {
                    // The exception is returned as the answer rather than thrown, so callers must
                    // test whether the result is an Exception.
                    return ex;
                }
            }
            return ShowDialog(viewType, CreateView(viewType, entityInfo, null, context, true), null);
        }

        /// <summary>
        /// The path every other dialog overload without a context takes; being virtual, it can be
        /// overridden to stand in for dialogs.
        /// </summary>
        public virtual object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod)
        {
            if (Questions.TryGetValue(viewType, out var question))
            {
                // A dialog that only asks a question (no controller) is asked through the program's alerts: Yes, No and Cancel give its answers.
                var answer = MessageBoxAlert.Show(MessageBoxAlertType.Question, question.Text, _mainWindow.Text, MessageBoxAlertButtons.YesNoCancel);
                // For SuperRateChangeDialog: Yes answers OK, No answers Ignore, and Cancel or
                // closing the alert answers Cancel.
                return answer == DialogResult.Yes ? question.Yes : answer == DialogResult.No ? question.No : DialogResult.Cancel;
            }
            if (Notices.TryGetValue(viewType, out var notice))
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Information, notice, _mainWindow.Text);
                // A notice always answers OK, however the alert was closed.
                return DialogResult.OK;
            }
            // An owner that is not a window becomes null, and ShowDialog then uses the main
            // window.
            return ShowDialog(viewType, CreateView(viewType, entityInfo, refreshMethod, null, true), owner as IWin32Window);
        }

        /// <summary>
        /// A dialog answers the controller's record, or the list item chosen, when the user
        /// confirmed it, otherwise how the dialog was closed.
        /// </summary>
        private object ShowDialog(UIViewType viewType, Form form, IWin32Window owner)
        {
            // cancel is null both when the view type has no entry and when its entry is null
            // (UploadFileToCloud, ImportBankFeedEducation); ContainsKey below tells these apart.
            CancelAnswers.TryGetValue(viewType, out object cancel);
            // Covers LoadTaxTablesView and a null form from a failed CreateView; both answer a
            // plain dialog result.
            if (!(form is GenericView view))
            {
                using (form)
                {
                    // A null form is allowed in using and answers the view type's cancel answer,
                    // or Cancel. For example, a DownloadCompanyFile that could not open answers
                    // CheckoutFault.None. A shown form answers its DialogResult.
                    return form?.ShowDialog(owner ?? _mainWindow) ?? cancel ?? DialogResult.Cancel;
                }
            }
            using (view)
            {
                // Result starts as the cancel answer (null for most view types), so an OK close
                // that leaves it unchanged answers that value first.
                view.Result = cancel;
                // Owned by the given window, or by the main window when there is none.
                var result = view.ShowDialog(owner ?? _mainWindow);
                // A record asked for by its business type answers that business object.
                var record = view.DataRecord != null && view.Controller.EntInfo?.EntityType?.IsInterface == true && !view.Controller.EntInfo.EntityType.IsInstanceOfType(view.DataRecord) && view.Controller.EntInfo.EntityType.IsInstanceOfType(view.DataRecord.BusinessObject) ? view.DataRecord.BusinessObject : view.DataRecord;
                // On OK the answer is the first non-null of Result, the record and the selected
                // list item, or else OK itself. On any other close, a type with a cancel entry
                // answers that entry, even a null one; others answer the DialogResult. A cancelled
                // UserActivation answers ActivationOptions.Cancel.
                return result == DialogResult.OK ? view.Result ?? record ?? view.SelectedItem ?? result : CancelAnswers.ContainsKey(viewType) ? cancel : result;
            }
        }

        /// <summary>
        /// The redirect checks run first and call this method again for the view type they pick,
        /// with the same arguments. The controller is made only for the final type, so the order of
        /// the checks decides which redirects combine.
        /// </summary>
        private Form CreateView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod, IUIContext context, bool isDialog)
        {
            // Only a CardType.Supplier first parameter redirects; a customer, or no parameter,
            // stays on the receivables analysis.
            if (viewType == UIViewType.ReceivableAnalysis && entityInfo?.Parameters?.FirstOrDefault() is API.Entities.CardType cardType && cardType == API.Entities.CardType.Supplier)
            {
                // The analysis of a supplier's card is the payables analysis.
                return CreateView(UIViewType.AgedPayableAnalysis, entityInfo, refreshMethod, context, isDialog);
            }
            // The parameters pass on unchanged, so the hosted screen still sees the view type as
            // its first parameter.
            if (viewType == UIViewType.Generic_Dialog_Properties && entityInfo?.Parameters?.FirstOrDefault() is UIViewType hosted)
            {
                // The generic properties dialog holds the screen its first parameter names, on the same parameters (a pay run's Spend Money of its cash pays).
                return CreateView(hosted, entityInfo, refreshMethod, context, isDialog);
            }
            // Only an int Id opened in Edit mode is rewritten. A BankDeposit with Id 42 in Edit
            // becomes Id 42 in View with the same type and parameters; any other mode passes
            // through.
            if (RecordedModes.TryGetValue(viewType, out var recordedMode) && entityInfo?.Id is int recordedId && entityInfo.Mode == EditMode.Edit)
            {
                // A recorded transaction opens in the mode its controller reads one in (CanReverse, a deposit's ReadOnlyPrepareBankDeposit).
                entityInfo = new EntityInfo(entityInfo.EntityType, recordedId, recordedMode, entityInfo.Parameters);
            }
            // Loads the payment through the main context's service. If any of its lines is an
            // electronic payment line, the screen reopens as TabPrepareElectronicPayments; the
            // RecordedModes check then turns an Edit open into View on that pass.
            if (viewType == UIViewType.SpendMoney && entityInfo?.Id is int paymentId && MainContext.CreateService<API.Services.Accounting.IIntCashPaymentEventService>().GetItemById(paymentId)?.Lines.Any(l => l is API.Entities.Lines.ICashPaymentEventElectronicPaymentLine) == true)
            {
                // A recorded electronic payment opens on the screen that records them (the screen its controller records it as created by).
                return CreateView(UIViewType.TabPrepareElectronicPayments, entityInfo, refreshMethod, context, isDialog);
            }
            var controllerType = GetControllerType(viewType);
            if (controllerType == null)
            {
                // The message names the view type by its enum name.
                MessageBoxAlert.Show(MessageBoxAlertType.Information, "The screen \"" + viewType + "\" is not available in this version.", _mainWindow.Text);
                return null;
            }
            // Refused when the screen is a setup screen and the main window controller judges the
            // signed-in user's access restricted, or when the Command Centre panel's check denies
            // the view type to this presenter.
            if ((RestrictedScreens.Contains(viewType) && _mainWindow is MainWindow main && main.Controller.UserHasRestrictedAccess(SignInContext?.CurrentUser)) || CommandCentrePanel.IsDenied(viewType, this))
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Information, "Your role does not give you access to the screen \"" + viewType + "\".", _mainWindow.Text);
                return null;
            }
            // The controller class needs a public parameterless constructor.
            var controller = (IController)Activator.CreateInstance(controllerType);
            // Done before initialisation, so alerts raised while the controller initialises
            // already go through the program's alert object.
            UseProgramAlerts(controller);
            // Only when the screen was given no parameter array. The new EntityInfo's Edit mode
            // makes WhenNothingChosen leave it as it is; with no licence the serial number passed
            // is null.
            if ((viewType == UIViewType.UserAccess || viewType == UIViewType.UACUserSelection) && entityInfo?.Parameters == null)
            {
                // User access opens on the file's serial number, as the reminder to give users roles opens it.
                entityInfo = new EntityInfo(null, null, EditMode.Edit, ActiveCompanyFile?.Licence?.SerialNumber, Guid.Empty, false);
            }
            // Runs before the helper parameters below, so a screen that gets defaults here keeps
            // them.
            entityInfo = WhenNothingChosen(viewType, entityInfo);
            // Helpers are built only when no parameter array has been set by then, using the main
            // context; everything else the caller passed is replaced by the helper list.
            entityInfo = entityInfo?.Parameters == null && ScreenHelpers.TryGetValue(viewType, out var helpers) ? new EntityInfo(null, null, helpers(MainContext)) : entityInfo;
            // The pay superannuation popup of a pay run opens as a new payment.
            entityInfo = viewType == UIViewType.PaySuperannuationModal && entityInfo?.Mode == EditMode.AddSilent ? new EntityInfo(EditMode.New) : entityInfo;
            Form view;
            // Initialisation, the load check, the handover and building the view share one try, so
            // a failure at any of them disposes the controller and returns null.
            try
            {
                // A context the caller gives is used as it is. Otherwise a new one comes from the
                // factory and is narrowed to the controller's declared Context type. A null entity
                // becomes EntityInfo.Empty.
                controller.InitializeController(context ?? UIContextFactory.ForController(GetNewContext(viewType), controllerType), entityInfo ?? EntityInfo.Empty);
                // Looks for a public parameterless method named after the controller:
                // ProcessPayrollController gives CanLoadProcessPayroll. Only a returned false
                // refuses; no such method, or any other result, lets the screen open.
                if (controllerType.GetMethod("CanLoad" + controllerType.Name.Replace("Controller", ""), Type.EmptyTypes)?.Invoke(controller, null) is false)
                {
                    // A screen whose controller checks first that it can open (Process Payroll's setup checks) opens only once they pass.
                    controller.Dispose();
                    return null;
                }
                // A screen whose record its opener hands over (the employees to link to a category, a deduction's exemptions) is given it.
                var handed = controllerType.GetProperties().FirstOrDefault(p => p.Name == "DataRecord" && p.DeclaringType == controllerType && p.GetSetMethod() != null);
                // Set only when the first parameter is of the property's type; otherwise the
                // controller keeps whatever DataRecord its initialisation gave it.
                if (handed != null && entityInfo?.Parameters?.FirstOrDefault() is object part && handed.PropertyType.IsInstanceOfType(part))
                {
                    handed.SetValue(controller, part);
                }
                // The host controller is used only to pick the sale view: it is disposed, and the
                // chosen view type is built on a new controller and context by the recursive call.
                if (controller is UI.Controllers.Sales.EnterSalesController host)
                {
                    // The enter sales screen holds the quote, order or invoice screen that the sale asks for.
                    var saleView = SaleView(host, entityInfo);
                    // Disposed before the recursive call, which makes its own controller and
                    // context.
                    controller.Dispose();
                    return CreateView(saleView, entityInfo, refreshMethod, context, isDialog);
                }
                // Same as for sales: the host picks the purchase view type, and the chosen screen
                // is built again from scratch.
                if (controller is UI.Controllers.Purchases.EnterPurchasesController purchasesHost)
                {
                    // The enter purchases screen holds the quote, order or bill screen that the purchase asks for.
                    var purchaseView = PurchaseView(purchasesHost, entityInfo);
                    controller.Dispose();
                    return CreateView(purchaseView, entityInfo, refreshMethod, context, isDialog);
                }
                // The only controller given a view other than GenericView. ViewTypeOf and
                // ControllerOf rely on that when they read tracked forms.
                if (controller is UI.Controllers.Setup.LoadTaxTablesController loadTaxTables)
                {
                    // The load tax tables screen asks and tells through its own view interface.
                    view = new LoadTaxTablesView(loadTaxTables, MessageBoxAlert);
                }
                else
                {
                    // isDialog tells the view whether it is shown modally, and the alerts given
                    // are the program's.
                    view = new GenericView(viewType, controller, refreshMethod, isDialog, MessageBoxAlert);
                }
            }
            catch (Exception ex)
            {
                // Failures from the reflective calls above arrive wrapped in
                // TargetInvocationException; the inner exception is the one the controller and the
                // user should see.
                var error = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                // The controller gets the first chance to handle the failure; the generic error
                // alert appears only when it declines.
                if (!controller.HandlePerformActionException(error))
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Error, error.Message, _mainWindow.Text);
                }
                // Disposed whether or not it handled the failure, and nothing is tracked.
                controller.Dispose();
                return null;
            }
            // Only a view that was built completely is tracked.
            Keep(view);
            return view;
        }

        /// <summary>
        /// Removes the form on close and on dispose, because a form can be disposed without being
        /// closed (a failed Show, a dialog's using block). Removing a form already gone does
        /// nothing.
        /// </summary>
        private void Keep(Form view)
        {
            _views.Add(view);
            view.FormClosed += (sender, e) => _views.Remove(view);
            view.Disposed += (sender, e) => _views.Remove(view);
        }

        /// <summary>A view made anew on the controller of an open screen (a transaction turned into its reversal) is shown where that screen was, in its place.</summary>
        public void ShowInPlaceOf(Form replaced, Form view)
        {
            // Tracked first, and given the replaced screen's MDI parent before that screen closes;
            // the closed screen's own handler then takes it out of the list.
            Keep(view);
            view.MdiParent = replaced.MdiParent;
            replaced.Close();
            view.Show();
        }

        /// <summary>A controller that tells the user things through alerts of its own tells them through the program's.</summary>
        private void UseProgramAlerts(IController controller)
        {
            // DeclaredOnly with NonPublic returns only the fields a class declares itself, and a
            // base class's private fields are not visible from the subclass type. Each class in
            // the chain is therefore searched on its own.
            for (var type = controller.GetType(); type != null; type = type.BaseType)
            {
                // Replaces only IMessageBoxAlert fields that hold a MessageBoxAlert instance; null
                // fields and fields holding another kind of alert keep their value.
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(IMessageBoxAlert) && f.GetValue(controller) is MessageBoxAlert))
                {
                    field.SetValue(controller, MessageBoxAlert);
                }
            }
        }

        /// <summary>A record screen opened on nothing chosen opens on a new record; a screen of the company's one record, on that record.</summary>
        private EntityInfo WhenNothingChosen(UIViewType viewType, EntityInfo entityInfo)
        {
            // Something counts as chosen when the EntityInfo has an Id, a mode other than None, or
            // at least one parameter; such an EntityInfo is returned unchanged. A null EntityInfo
            // counts as nothing chosen.
            if (entityInfo != null && (entityInfo.Id != null || entityInfo.Mode != EditMode.None || entityInfo.Parameters?.Length > 0))
            {
                return entityInfo;
            }
            // Checked in order. A Card gets New with CardType.Customer; an Account gets New with
            // no parameters; CompanyInfo gets Edit on the company's id from the company service;
            // other company screens get Edit with no id. The Outlook warning gets None with null
            // and Customer; anything else is returned as it came, possibly null.
            return NewRecordScreens.Contains(viewType) ? new EntityInfo(null, null, EditMode.New, NothingChosenParameters.TryGetValue(viewType, out var kind) ? kind : null)
                : CompanyRecordScreens.Contains(viewType) ? new EntityInfo(null, viewType == UIViewType.CompanyInfo ? MainContext.CreateService<API.Services.Entities.ICompanyService>().GetCompany().Id : (object)null, EditMode.Edit)
                : NothingChosenParameters.TryGetValue(viewType, out var parameters) ? new EntityInfo(null, null, EditMode.None, parameters)
                : entityInfo;
        }

        /// <summary>The kind of a sale or purchase named by its transaction's id alone (as src opens an order or a quote, whose kind its mapping does not name): the kind stored under that id.</summary>
        private Type StoredKind(EntityInfo entityInfo)
        {
            // A given EntityType wins. Otherwise, only for an int Id opened as UpdateExisting or
            // ReadOnly, the stored event summary's BusinessDomainType is looked up. In every other
            // case the answer is null, and the host's default form type decides.
            return entityInfo?.EntityType ?? (entityInfo?.Id is int id && (entityInfo.Mode == EditMode.UpdateExisting || entityInfo.Mode == EditMode.ReadOnly)
                ? MainContext.CreateService<Presentation.API.IPresentationService>().GetBaseBusinessEventSummaryById(id)?.BusinessDomainType : null);
        }

        /// <summary>
        /// Maps to the specific sale screen the hosting EnterSalesController stands for.
        /// </summary>
        private UIViewType SaleView(UI.Controllers.Sales.EnterSalesController host, EntityInfo entityInfo)
        {
            var type = StoredKind(entityInfo);
            // With no known type the host's DefaultNewFormType is used; an order or a quote type
            // gives those kinds, and every other stored type gives an invoice.
            var kind = type == null ? host.DefaultNewFormType
                : typeof(ISaleOrder).IsAssignableFrom(type) || typeof(UISaleOrder).IsAssignableFrom(type) ? EnterSalesFormType.SaleOrder
                : typeof(ISaleQuote).IsAssignableFrom(type) || typeof(UISaleQuote).IsAssignableFrom(type) ? EnterSalesFormType.SaleQuote
                : EnterSalesFormType.SaleInvoice;
            // SaleOrder and SaleQuote map to their views and any other kind to SaleInvoiceView; an
            // id 17 opened ReadOnly whose stored type is an ISaleQuote opens SaleQuoteView.
            return kind == EnterSalesFormType.SaleOrder ? UIViewType.SaleOrderView : kind == EnterSalesFormType.SaleQuote ? UIViewType.SaleQuoteView : UIViewType.SaleInvoiceView;
        }

        /// <summary>
        /// Maps to the specific purchase screen the hosting EnterPurchasesController stands for.
        /// </summary>
        private UIViewType PurchaseView(UI.Controllers.Purchases.EnterPurchasesController host, EntityInfo entityInfo)
        {
            var type = StoredKind(entityInfo);
            // As for sales; a stored type that is neither an order nor a quote opens as a bill.
            var kind = type == null ? host.DefaultNewFormType
                : typeof(IPurchaseOrder).IsAssignableFrom(type) || typeof(UIPurchaseOrder).IsAssignableFrom(type) ? EnterPurchasesFormType.Order
                : typeof(IPurchaseQuote).IsAssignableFrom(type) || typeof(UIPurchaseQuote).IsAssignableFrom(type) ? EnterPurchasesFormType.Quote
                : EnterPurchasesFormType.Bill;
            // ReceiveItem can only come from the host's DefaultNewFormType, because the
            // stored-type checks above never produce it.
            return kind == EnterPurchasesFormType.ReceiveItem ? UIViewType.PurchaseReceiveItemsView : kind == EnterPurchasesFormType.Order ? UIViewType.PurchaseOrder : kind == EnterPurchasesFormType.Quote ? UIViewType.Purchases_EnterNewQuote : UIViewType.PurchaseBillView;
        }

        private IEnumerable<Form> OpenViews(UIViewType viewType)
        {
            // ToList takes a copy, so callers can close views while looping, even though closing
            // removes them from the tracked list.
            return _views.Where(v => ViewTypeOf(v) == viewType).ToList();
        }

        private static UIViewType ViewTypeOf(Form view)
        {
            // Any tracked form that is not a GenericView is a LoadTaxTablesView, so it counts as
            // LoadTaxTable.
            return view is GenericView generic ? generic.ViewType : UIViewType.LoadTaxTable;
        }

        private static IController ControllerOf(Form view)
        {
            // The cast throws for a form that is neither a GenericView nor a LoadTaxTablesView;
            // only those two kinds are ever tracked.
            return (view as GenericView)?.Controller ?? ((LoadTaxTablesView)view).Controller;
        }

        public bool HasFormsOpen(UIViewType viewType)
        {
            // Counts only forms this presenter tracks.
            return OpenViews(viewType).Any();
        }

        public bool HasFormsOpen()
        {
            // True while any tracked form is still open, dialogs included.
            return _views.Any();
        }

        /// <summary>Takes a file that has closed out of the program: when it is the active one, no file is active any more.</summary>
        public void RemoveCompanyFile(IUICompanyFile companyFile)
        {
            // Compared by reference; closing a file that is not the active one changes nothing and
            // raises no event.
            if (companyFile == _activeCompanyFile)
            {
                SetActiveCompanyFile(null);
            }
        }

        public bool HasFormsOpenExceptTypes(params UIViewType[] viewTypes)
        {
            // True when some open form's type is not in the list; with no types given, true
            // whenever any form is open.
            return _views.Any(v => !viewTypes.Contains(ViewTypeOf(v)));
        }

        /// <summary>Brings forward the first open screen of the type (on the given entity id, when one is given).</summary>
        public bool ReactivateFirstFormOfType(UIViewType viewType, object id = null)
        {
            // Ids are compared with Equals, so a boxed 5 matches a boxed 5; a null id takes the
            // first open form of the type. Returns whether one was found.
            var view = OpenViews(viewType).FirstOrDefault(v => id == null || Equals(ControllerOf(v).EntInfo?.Id, id));
            view?.Activate();
            return view != null;
        }

        public void CloseEntityFormIfOpen(UIViewType viewType, Type entityType, object id)
        {
            // Closes every matching form: the entity type must be the same Type object, and the id
            // must match by Equals.
            foreach (var view in OpenViews(viewType).Where(v => ControllerOf(v).EntInfo?.EntityType == entityType && Equals(ControllerOf(v).EntInfo?.Id, id)))
            {
                view.Close();
            }
        }

        /// <summary>
        /// The form itself, typed as object, or null when none of that type is open.
        /// </summary>
        public object GetOpenFormOfType(UIViewType viewType)
        {
            return OpenViews(viewType).FirstOrDefault();
        }

        public string GetActiveFormName()
        {
            // When the main window has focus, the name comes from its active MDI child; otherwise
            // from the focused form, a dialog for instance. A GenericView answers its view type's
            // name, any other form its Name, and no active form answers null.
            var active = Form.ActiveForm == _mainWindow ? _mainWindow.ActiveMdiChild : Form.ActiveForm;
            return (active as GenericView)?.ViewType.ToString() ?? active?.Name;
        }

        public void HideConfirmationMessageOnOpenWindows()
        {
            // Turns off the close confirmation of every open GenericView, so the closes that
            // follow do not ask.
            foreach (var view in _views.OfType<GenericView>())
            {
                view.ConfirmOnClose = false;
            }
        }

        /// <summary>Hides every open window but the given ones, and the main window's menu, so no other screen opens until they are shown again.</summary>
        public void HideAllModalsExcept(params Form[] forms)
        {
            // Only visible forms are hidden and recorded, so a form already hidden is not added
            // twice; the copy lets the loop run while forms change.
            foreach (var view in _views.Where(v => v.Visible && !forms.Contains(v)).ToList())
            {
                view.Hide();
                _hiddenModals.Add(view);
            }
            // Disabling the menu keeps the user from opening other screens while the others are
            // hidden.
            if (_mainWindow.MainMenuStrip != null) _mainWindow.MainMenuStrip.Enabled = false;
        }

        public void ShowHiddenModals()
        {
            // Skips forms disposed while hidden; a form that was only closed is shown again.
            foreach (var form in _hiddenModals.Where(f => !f.IsDisposed))
            {
                form.Show();
            }
            // Cleared and the menu enabled again, so a second call shows nothing.
            _hiddenModals.Clear();
            if (_mainWindow.MainMenuStrip != null) _mainWindow.MainMenuStrip.Enabled = true;
        }

        /// <summary>Closes every open screen but the given ones; true when all of them closed.</summary>
        public Task<bool> CloseAllFormsExcept(params Form[] forms)
        {
            // Loops over a copy because each close removes the form from the tracked list; a form
            // that refuses to close stays in it.
            foreach (var view in _views.Where(v => !forms.Contains(v)).ToList())
            {
                view.Close();
            }
            // Closes synchronously and answers an already completed task: true when every form
            // still tracked is one of the exceptions.
            return Task.FromResult(_views.All(forms.Contains));
        }

        /// <summary>Closes every screen without asking and then the company file, which tells its listeners (the main window's controller ends the session).</summary>
        public void InvokeForceCompanyLogout(string localCopyFileName = null)
        {
            // Set first, so the listeners of the change raised below can tell the logout was
            // forced.
            IsForcedCompanyLogout = true;
            // Turned off before closing, so no screen asks to confirm.
            HideConfirmationMessageOnOpenWindows();
            CloseAllFormsExcept();
            // The file is closed first, then made inactive, which clears the main context and
            // sign-in and raises ActiveCompanyFileChanged.
            ActiveCompanyFile?.Close(false);
            SetActiveCompanyFile(null);
        }

        public void RefreshActiveCompanyFile()
        {
            // Setting the same file keeps the sign-in context but rebuilds the main context and
            // the helpers and raises the change event again.
            SetActiveCompanyFile(_activeCompanyFile);
        }

        public IDisposable CreateWaitAnimation(string message, bool disableForm = false, bool showSpinner = true, bool topMost = false, string title = null)
        {
            // Of the options, only the message and disableForm are used; disableForm disables
            // whichever form is active at the moment of the call.
            return _waitAnimation = new WaitAnimation(_mainWindow, message, disableForm ? Form.ActiveForm : null);
        }

        public void EndWorkingScreen()
        {
            // Disposes only the most recent animation; with none made, nothing happens.
            _waitAnimation?.Dispose();
        }

        /// <summary>Wait cursor and message in the main window's title, with the form disabled if asked, until disposed.</summary>
        private class WaitAnimation : IDisposable
        {
            private readonly Form _mainWindow;
            private readonly Form _disabledForm;
            /// <summary>
            /// The main window's title before the message was added, restored on dispose.
            /// </summary>
            private readonly string _title;

            /// <summary>
            /// For a title "Main" and the message "Saving", the title reads "Main - Saving" until
            /// disposed; an empty message leaves the title unchanged.
            /// </summary>
            public WaitAnimation(Form mainWindow, string message, Form formToDisable)
            {
                _mainWindow = mainWindow;
                _title = mainWindow.Text;
                _disabledForm = formToDisable;
                if (!string.IsNullOrEmpty(message))
                {
                    mainWindow.Text = _title + " - " + message;
                }
                if (_disabledForm != null)
                {
                    _disabledForm.Enabled = false;
                }
                Cursor.Current = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                // Puts back the title stored at construction, so a title set while the animation
                // ran is overwritten.
                _mainWindow.Text = _title;
                if (_disabledForm != null)
                {
                    _disabledForm.Enabled = true;
                }
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
