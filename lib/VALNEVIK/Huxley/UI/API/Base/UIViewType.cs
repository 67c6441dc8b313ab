using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The screens the presenter opens. NONE and None name the same empty value.</summary>
    public enum UIViewType
    {
        NONE = 0,
        None = NONE,
        AccountPaySpendMoneyOut, AccountPayableInvoice, AccrualPayCategoryAssignmentWindow, AccrualPayCategoryAssignmentWindowDialog, AccrualPayCategoryAssignmentWindowModal, AccrualPayCategoryAssignmentWindowModalDialog, ActivationWizard, ActiveServiceSubscriptions, Activity, All, ApSelectAccount, ApplyPurchaseReturn, ApplySaleReturn, ArSelectAccount, BackupProgressView, BackupRestore, BackupRestoreConfirmation, BankDeposit, BankFeedRule, BankFeeds, BankFeedsActivation, BankFeedsInvoice_Add, BankFeedsInvoice_Edit, BankFeedsLandingWindow, BankFeedsReceivedInvoice_Add, BankFeedsSetup, BankRulesGridview, Bill, BillOrder, BuildAssemblies, CSMDIParent, Card, CardFileDialogFlareInviteForm, ChangeSerialNumber, CheckInCompanyFile, Cheque_PrintPayCheques, CommandCentre, CompanyFileOpenForLicenceVersionCheckService, CompanyFileUpdating, CompanySetupWizard, Confirm, ContactLogHistoryFlyout, ContactLogMenuFlyout, Controls_PayAndTaskSettings_ExpenseSettingsGA_LinkedAccountsControl, CreditCards, DownloadCompanyFile, DuplicateFileName, Email, EmployeeExpense, EmployeeFlareOnboarding, EmployeeSalarySchedule, EmployeeSelectPayCategories, EnterPurchaseQuote, FileApplication_ActivationWizard, FileApplication_ConfirmationWizard, FileApplication_ReadOnlyLicensingSummary, FindTransactions, FlareInformSetDefaultSuperFundModal, GeneralJournalTransactions, GeneralPayrollInfo, GeneralPreferences, Generic_Dialog_Properties, ImportBankFeedEducation, InProductMessaging, InTrayLinkToExisting, InTrayLinkToExistingSpendMoney, InformationDialog, InventoryAdjustment, InvoiceOnlinePaymentScheduleAutomatic, InvoiceOnlinePaymentScheduleCustom, InvoiceOnlinePaymentScheduleTypeModal, InvoiceOrderLine, JournalTransaction, JournalTransactions, LeaveTrackingInfo, LinkedAccounts, ListSearchQuery, LoadSavedPayRunIntro, LoadTaxTable, Login, MSuperAuthenticationViewDialog, MSuperAuthorisation, ManagePayments, ManageTransferAccountTransaction, MultipleInvoice, NewGeneralPayrollInfo, OAuthAuthenticationViewDialog, OutdatedTaxTables, OutlookSyncSettings, PayBill, PayCategoryGroupCostAllocation, PayCategoryOvertime, PayCategoryWages, PayEmployeeTemplateProperties, PayEmployeeTemplateRecapTransaction, PayEmployees, PayLeaveInAdvanceParameters, PayRunFilterDetails, PayRun_PayslipOptionsView, PaySuperannuation, PaySuperannuationModal, PaymentFor, PaymentScheduleAnnouncementModal, PayrollActivity, PayrollCategoryList, PayrollJobAllocationForm, PayrollLiabilities, PayrollTimesheet, PostLoginContext, Preferences, PreferencesUIForm, PrintAdvicesEmail, PrintStatementsFormView, ProcessPayment_PrepareElectronicPayments, ProcessPayroll, ProcessPayroll_PayEmployee, ProcessPayroll_ShouldSaveBeforeExit, ProcessPayroll_SingleTouchExceptionReport, ProcessPayroll_SingleTouchReadinessErrorDetail, Product_Category, PseSelectAccount, PurchaseBill, PurchaseOrder, Purchases_EnterNewQuote, QuickReceipt, QuoteListLine, QuoteOrderLine, RebateSetup, RecapTransaction, ReceivableAnalysis, ReceiveMoney, ReceiveMoneyBusinessAccount_Add, ReceivePayment, Reconcile, RecordJournal, RefundFromSupplier, RefundToCustomer, Register, ReportProgressPopup, SaleInvoice, SaleQuoteView, SerialNumberActivation, SingleTimesheet, SingleTouchPayrollReadinessCheckModal, SingleTouchPayrollReadinessCheckView, SingleTouchPayroll_PayEventErrorDetail, SpendMoney, SpendMoneyBusinessAccount_Add, SuperLiveExplanationDialog, SuperRateChangeAssistant, SuperRateChangeDialog, TabPrepareElectronicPayments, TimesheetInvoice, ToDoList, TransactionJournal, TransferMoney, UICardFacilityEmployee, UIInviteEmployeeResult, UnsettledPurchaseBill, UnsettledSaleInvoice, UpdateDownload, UpdateNotify, UploadFileToCloud, UserAccess, UserActivation, UserConfirmation, VALNEVIK_LICENSING_LOCK_SCREEN, WebBrowser, WorkflowJobDisplay, 
        Welcome,
        LibraryBrowser,
        NewCompanyFile,
        DatabaseSelection,
        ActivityList,
        CardList,
        CategoryList,
        ItemList,
        JobList,
        Location,
        LocationList,
        TaxCodeList,
        AccountList,
        CurrencyList,
        RecurringTransactions,
        BusinessInsights,
        InTray,
        Restore,
        ExportForms,
        ImportForms,
    }
}
