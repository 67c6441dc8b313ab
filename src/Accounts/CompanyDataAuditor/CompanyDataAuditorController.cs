/*
 * Runs the company data auditor: it keeps a from/to date range on the data record, supplies the
 * list of balance accounts to show, runs one exception check at a time on a background worker, and
 * maps each review option to a report type with its parameters. The date range is loaded from the
 * session store when a record is created or loaded, and written back by SaveLastUsedDates. Both
 * worker_DoWork and GetReportTypeAndSetDataParams read FromDate and ToDate from DataRecord, so a
 * check or report uses whatever range the record holds at the time of the call. StartReview stores
 * the caller's callbacks in fields, and the worker's handlers forward to them.
 */
using System;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Account;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Report;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.ServiceModel.Commands.API.Reports;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using SD.LLBLGen.Pro.ORMSupportClasses;
using ReportTypes = VALNEVIK.Huxley.API.Enums.ReportTypes;
using BusinessObjectChangeNotificationContext = VALNEVIK.Huxley.API.Core.BusinessObjectChangeNotificationContext;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts.CompanyDataAuditor
{
  public class CompanyDataAuditorController : BaseControllerBusinessObject<IUICompanyDataAuditorHelper, UICompanyDataAuditorHelper>, IOnlineBackupRestoreEnabled
  {
    #region Fields
    /// <summary>
    /// Set by the second constructor, or created on first use in IsOnlineBackupRestoreEnabled when
    /// the parameterless constructor was used.
    /// </summary>
    private VALNEVIK.Huxley.UI.Controllers.Helpers.IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
    /// <summary>
    /// Created by the first call to GetAccountList and reused after that; it stays null until then.
    /// </summary>
    private CDAAccoutListControllerView _accoutListControllerView;
    private IPresentationCompanyDataAuditorReportsService _presentationCompanyDataAuditorReportsService;
    /// <summary>
    /// Callbacks of the most recent review that StartReview actually started; they are replaced
    /// only when no review is running.
    /// </summary>
    private RunWorkerCompletedEventHandler _reviewCompleted;
    private PercentCompleteEventHandler _reviewPercentComplete;

    /// <summary>
    /// Created once by the first StartReview call and reused for every later review, so its
    /// handlers are wired up only once.
    /// </summary>
    private BackgroundWorker _worker;
    /// <summary>
    /// Holds the running worker only while worker_DoWork executes, and is cleared at the end of
    /// that method.
    /// </summary>
    private System.ComponentModel.BackgroundWorker _backgroundworker;
    #endregion

    #region Constructors

    public CompanyDataAuditorController()
    {
    }

    /// <summary>
    /// Fails at construction when the helper is null, so IsOnlineBackupRestoreEnabled never has to
    /// build its own helper for this instance.
    /// </summary>
    public CompanyDataAuditorController(VALNEVIK.Huxley.UI.Controllers.Helpers.IOnlineBackupRestoreHelper onlineBackupRestoreHelper)
    {
      this._onlineBackupRestoreHelper = onlineBackupRestoreHelper ?? throw new ArgumentNullException(nameof (onlineBackupRestoreHelper));
    }

    #endregion

    #region Properties

    /// <summary>
    /// Casts the base context, so this controller needs a context that implements
    /// ICompanyDataAuditorContext; any other context makes this getter throw InvalidCastException.
    /// </summary>
    public ICompanyDataAuditorContext Context
    {
      get
      {
        return (ICompanyDataAuditorContext) base.Context;
      }
    }

    #endregion

    #region Implementation

		protected override void OnAfterDataRecordCreated(UICompanyDataAuditorHelper dataRecord)
    {
      SetFromAndToDates(dataRecord);
    }

		protected override void OnAfterDataRecordLoaded(UICompanyDataAuditorHelper dataRecord)
    {
      SetFromAndToDates(dataRecord);
    }

    /// <summary>
    /// Uses the last saved range when there is one. Otherwise From falls back to the start of the
    /// financial year and To falls back to the end of today, as computed by DefaultToDateAndTime.
    /// </summary>
    private void SetFromAndToDates(UICompanyDataAuditorHelper dataRecord)
    {
      dataRecord.FromDate = SessionStore.GetDateTime(StoreKeys.CDAFromDate, this.Context.AccountingProperties.StartOfFinancialYear);
      dataRecord.ToDate = SessionStore.GetDateTime(StoreKeys.CDAToDate, this.DefaultToDateAndTime(DateUtility.TodayForClient()));
    }

    /// <summary>
    /// Moves today forward to its last second, so a value at midnight becomes 23:59:59 on the same
    /// day. If that is still before the start of the financial year, the month end from
    /// DateUtility.GetMonthEnd for the financial-year start is returned instead.
    /// </summary>
    public DateTime DefaultToDateAndTime(DateTime today)
    {
      today = today.AddDays(1).AddSeconds(-1);
      DateTime startOfYear = this.Context.AccountingProperties.StartOfFinancialYear;

      return today < startOfYear ? DateUtility.GetMonthEnd(startOfYear, true) : today;
    }

    /// <summary>
    /// Writes the current range back under the same keys that SetFromAndToDates reads, so the next
    /// record created or loaded in this session starts with these dates.
    /// </summary>
    public void SaveLastUsedDates()
    {
      SessionStore.SetDateTime(StoreKeys.CDAFromDate, this.DataRecord.FromDate);
      SessionStore.SetDateTime(StoreKeys.CDAToDate, this.DataRecord.ToDate);
    }

    public bool IntegratedPayroll
    {
      get
      {
        return this.ProductProfile.HasPayroll;
      }
    }

    public bool WarnTransNoJobAssigned
    {
      get
      {
        // Returns false when no company preferences are available.
        return this.CompanyPreferences != null && this.CompanyPreferences.WarnTransactionNoJobAssigned;
      }
    }

    /// <summary>
    /// The list view is built lazily against this controller's context, and the same binding list
    /// is returned on every call.
    /// </summary>
    public IBindingList GetAccountList()
    {
      if (_accoutListControllerView == null)
        _accoutListControllerView = new CDAAccoutListControllerView(this.Context);
      return this._accoutListControllerView.DataView;
    }

    /// <summary>
    /// GetAccountList must have been called first, because until then the view field is still null.
    /// </summary>
    public void RefreshDataView()
    {
      _accoutListControllerView.RefreshDataView();
    }

    #region Privates

    /// <summary>
    /// Created once through the context's service creator and cached for the life of the
    /// controller. The context must implement IServiceCreator.
    /// </summary>
    private IPresentationCompanyDataAuditorReportsService PresentationCompanyDataAuditorReportsService
    {
      get
      {
        return _presentationCompanyDataAuditorReportsService ?? (_presentationCompanyDataAuditorReportsService =
                 (this.Context as IServiceCreator).CreateService<IPresentationCompanyDataAuditorReportsService>(false));
      }
    }

    #endregion
    #endregion Implimentation

    #region Public Methods
    /// <summary>
    /// If a review is already running, the call returns at once: the new option is not run and the
    /// new callbacks are dropped. The callbacks are stored before RunWorkerAsync so the completion
    /// and progress handlers forward to this run's callbacks.
    /// </summary>
    public void StartReview(CompanyDataAuditorReviewOptions option, RunWorkerCompletedEventHandler reviewCompleted, PercentCompleteEventHandler reviewPercentComplete)
    {
      if (_worker == null)
      {
        _worker = new BackgroundWorker();
        _worker.DoWork += worker_DoWork;
        _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        _worker.ProgressChanged += worker_ProgressChanged;
        _worker.WorkerReportsProgress = true;
        _worker.WorkerSupportsCancellation = true;
      }
      else
      {
        if (_worker.IsBusy)
        {
          return;
        }
      }

      _reviewCompleted = reviewCompleted;
      _reviewPercentComplete = reviewPercentComplete;
      _worker.RunWorkerAsync(option);
    }
    /// <summary>
    /// Only asks the worker to stop. worker_DoWork checks the request after its single service call
    /// returns, so a running check is never cut short part way through.
    /// </summary>
    public void CancelReview()
    {
      if (_worker != null && (_worker.IsBusy))
      {
        _worker.CancelAsync();
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Turns the worker's progress percentage into a PercentCompleteEventArgs for the caller's
    /// progress callback, if one was given.
    /// </summary>
    void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      if (_reviewPercentComplete != null)
        _reviewPercentComplete(sender, new PercentCompleteEventArgs(e.ProgressPercentage));
    }

    /// <summary>
    /// Passes the worker's completion arguments through unchanged. When the run was cancelled,
    /// BackgroundWorker makes reading e.Result throw, so callbacks should check e.Cancelled first.
    /// </summary>
    void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (_reviewCompleted != null)
        _reviewCompleted(sender, e);
    }
    /// <summary>
    /// Mirrors the options in worker_DoWork. Point-in-time options add only ASOFDATE, taken from
    /// ToDate. Period options add FROMDATE and TODATE. The two tax variance options share one
    /// report type and differ only by VIEWTYPE 1 or 2. An unlisted option adds nothing and returns
    /// default(ReportTypes).
    /// </summary>
    public ReportTypes GetReportTypeAndSetDataParams(CompanyDataAuditorReviewOptions option, RFDataParameterCollection dataParams)
    {
      DateTime fromDate = this.DataRecord.FromDate;
      DateTime toDate = this.DataRecord.ToDate;

      switch (option)
      {
        case CompanyDataAuditorReviewOptions.ARReconciliation:
          dataParams.Add("ASOFDATE", toDate);
          return ReportTypes.CDA_Receivables_Reconciliation_Variance_Grouped;
        case CompanyDataAuditorReviewOptions.APReconciliation:
          dataParams.Add("ASOFDATE", toDate);
          return ReportTypes.CDA_Payables_Reconciliation_Variance_Grouped;
        case CompanyDataAuditorReviewOptions.InventoryReconciliation:
          dataParams.Add("ASOFDATE", toDate);
          return ReportTypes.CDA_Inventory_Reconciliation_Variance_Grouped;
        case CompanyDataAuditorReviewOptions.FutureDatedTransactions:
          dataParams.Add("ASOFDATE", toDate);
          return ReportTypes.CDA_FutureDated;
        case CompanyDataAuditorReviewOptions.PrepaidTransactions:
          {
            dataParams.Add("FROMDATE",fromDate);
            dataParams.Add("TODATE",toDate);
            return ReportTypes.CDA_Prepaid_Exceptions_Grouped;
          }
        case CompanyDataAuditorReviewOptions.DepositTransactions:
          dataParams.Add("FROMDATE",fromDate);
          dataParams.Add("TODATE",toDate);
          return ReportTypes.CDA_Deposit_Reconciliation_Variance_Grouped;
        case CompanyDataAuditorReviewOptions.JobExceptionsCash:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          return ReportTypes.CDA_Job_Number_Exceptions_Cash_Transaction_Grouped;
        case CompanyDataAuditorReviewOptions.JobExceptionsInvoice:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          return ReportTypes.CDA_Job_Number_Exceptions_Grouped;
        case CompanyDataAuditorReviewOptions.AuditTrailChanges:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          return ReportTypes.AuditTrailChangedCDAGrouped;
        case CompanyDataAuditorReviewOptions.PayrollLiabilitiesReconciliation:
          dataParams.Add("ASOFDATE", toDate);
          return ReportTypes.CDA_Payroll_Liabilities_Reconciliation_Variance_Grouped;
        case CompanyDataAuditorReviewOptions.TaxAmountVarianceSales:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          dataParams.Add("VIEWTYPE", 1);
          return ReportTypes.CDA_Tax_Amount_Variance_Exceptions_Grouped;
        case CompanyDataAuditorReviewOptions.TaxAmountVariancePurchases:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          dataParams.Add("VIEWTYPE", 2);
          return ReportTypes.CDA_Tax_Amount_Variance_Exceptions_Grouped;
        case CompanyDataAuditorReviewOptions.TaxCodeExceptions:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          dataParams.Add("DEFAULTTAXCODETYPE", 1);
          dataParams.Add("INCLUDEZEROBALANCE", true);
          return ReportTypes.CDAParityReportGrouped;
        case CompanyDataAuditorReviewOptions.TaxReconciliationExceptions:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          dataParams.Add("INCLUDEZEROBALANCE", true);
          return ReportTypes.CDATaxReconcileGrouped;
        case CompanyDataAuditorReviewOptions.POSOutlet:
          dataParams.Add("FROMDATE", fromDate);
          dataParams.Add("TODATE", toDate);
          return ReportTypes.CDA_POS_Outlet;
        default:
          return default(ReportTypes);
      }
    }
    /// <summary>
    /// Runs on the worker thread. It picks one exception query for the option and reports the
    /// inverse of its answer, so Result is true when no exceptions were found. For example,
    /// ARReconciliation with no receivables exceptions as of ToDate gives a Result of true.
    /// </summary>
    void worker_DoWork(object sender, DoWorkEventArgs e)
    {
      DateTime fromDate = this.DataRecord.FromDate;
      DateTime toDate = this.DataRecord.ToDate;
      _backgroundworker = sender as BackgroundWorker;
      CompanyDataAuditorReviewOptions option = (CompanyDataAuditorReviewOptions)e.Argument;
      // Sets Result to false up front so it already has a value if the service call throws before
      // the final assignment.
      e.Result = false;

      bool exceptionsExist = false;
      switch (option)
      {
        case CompanyDataAuditorReviewOptions.ARReconciliation:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.ReceivablesReconciliationExceptionsExist(toDate);
          break;
        case CompanyDataAuditorReviewOptions.APReconciliation:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.PayablesReconciliationExceptionsExist(toDate);
          break;
        case CompanyDataAuditorReviewOptions.InventoryReconciliation:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.InventoryValueReconciliationExceptionsExist(toDate);
          break;
        case CompanyDataAuditorReviewOptions.FutureDatedTransactions:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.FutureDatedTransactionsExist(toDate);
          break;
        case CompanyDataAuditorReviewOptions.PrepaidTransactions:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.PrepaidTransactionsExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.DepositTransactions:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.DepositTransactionsExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.JobExceptionsCash:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.JobExceptionsCashExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.JobExceptionsInvoice:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.JobExceptionsInvoiceExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.AuditTrailChanges:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.AuditTrailChangesExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.PayrollLiabilitiesReconciliation:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.PayrollLiabilityReconciliationExceptionsExist(toDate);
          break;
        case CompanyDataAuditorReviewOptions.TaxAmountVarianceSales:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.TaxAmountVarianceSalesExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.TaxAmountVariancePurchases:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.TaxAmountVariancePurchasesExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.TaxCodeExceptions:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.TaxCodeExceptionsInvoiceExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.TaxReconciliationExceptions:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.TaxCodeReconciliationExceptionsExist(fromDate, toDate);
          break;
        case CompanyDataAuditorReviewOptions.POSOutlet:
          exceptionsExist = this.PresentationCompanyDataAuditorReportsService.TaxCodeExceptionsCashExist(fromDate, toDate);
          break;
      }

      // An option the switch does not list leaves exceptionsExist false, so such a review reports
      // success.
      e.Result = !exceptionsExist;

      // Cancellation is honoured only at this point, after the query has finished. Setting Cancel
      // makes the completed event report the run as cancelled, even though Result was already
      // assigned.
      if (_backgroundworker.CancellationPending)
      {
        e.Cancel = true;
      }
      _backgroundworker = null;
    }
    #endregion

    /// <summary>
    /// Builds the helper from the current context on first use when none was supplied to the
    /// constructor, then reuses it on later calls.
    /// </summary>
    public bool IsOnlineBackupRestoreEnabled()
    {
      if (_onlineBackupRestoreHelper == null)
        _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(Context);
      return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
    }
  }
}
