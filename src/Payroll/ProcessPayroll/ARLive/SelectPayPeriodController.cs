/*
 * Drives the select-pay-period step of a pay run. It keeps the pay run parameters and filter
 * consistent as the user edits them, loads timesheet summaries on a background worker, and starts
 * the pay run through the pay run context, repeating the start while the user answers tax-table
 * prompts with Retry. Filter and parameter edits arrive through OnUIModelPropertyChanged, which
 * recomputes the period start date from the end date and frequency and clears the
 * pay-leave-in-advance flag. Around this it checks Single Touch Payroll state through the context
 * and the injected service, and shows message boxes that may open web pages through the browser
 * utility. The shared state is the pay run context, DataRecord and the lazily built timesheet
 * summary list, which BuildPayrollTimesheetSummaries refills in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;
using ValidationResult = VALNEVIK.Huxley.UI.Controllers.Base.ValidationResult;
using FrequencyOfPay = VALNEVIK.Huxley.API.Entities.PayrollAU.FrequencyOfPay;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.Reflection;
using VALNEVIK.Huxley.UI.Utilities;
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class SelectPayPeriodController : BaseControllerBusinessObject<IPayRunValidationService, IPayRunParameters, UIPayRunParameters>, IStpBaseController
    {
        /// <summary>
        /// All dialogs in this controller go through this alert, which is supplied through the
        /// constructors.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        private ISingleTouchPayrollService _singleTouchPayrollService;
        private IBrowserUtility _browserUtility;
        /// <summary>
        /// Backing list for TimesheetsSummaries. It is null until first read, then kept as the same
        /// instance and cleared and refilled in place.
        /// </summary>
        private IList<UIPayrollTimesheetSummary> _timesheetsSummaries;
        /// <summary>
        /// Current timesheet loader. Each reload replaces it, and its own completion handler sets
        /// it back to null only if it is still the current one.
        /// </summary>
        internal BackgroundWorker TimesheetsBackgroundWorker;
        /// <summary>
        /// Base address for the web app pages opened for final pay and STP transition. It is read
        /// from the ValnevikAppUrl app setting, with a built-in default.
        /// </summary>
        public string ValnevikAppUrl => ConfigurationHelper.GetAppSettingStatic<string>("ValnevikAppUrl", "https://app.payroll.example/");

        /// <summary>
        /// Builds the controller with new concrete alert, STP service and browser utility
        /// instances.
        /// </summary>
        public SelectPayPeriodController()
            : this(new MessageBoxAlert(), new SingleTouchPayrollService(), new BrowserUtility())
        {
        }

        /// <summary>
        /// Same as the internal constructor, and additionally keeps the given authenticator in
        /// _idamAuthenticator.
        /// </summary>
        public SelectPayPeriodController(IMessageBoxAlert messageBoxAlert, ISingleTouchPayrollService singleTouchPayrollService, IBrowserUtility browserUtility, IIdamAuthenticator idamAuthenticator)
            : this(messageBoxAlert, singleTouchPayrollService, browserUtility)
        {
            _idamAuthenticator = idamAuthenticator;
        }

        /// <summary>
        /// Asks the STP service whether the latest pay run for this company file has errors. It
        /// uses the pay event status URL from configuration, the current auth token and a fixed
        /// argument of 5. Item1 carries the answer, and Item2 an optional id that
        /// IsShowATOErrorAlertModal passes on to GetShouldShowATOErrorAlert.
        /// </summary>
        public Tuple<bool, Guid?> IsLatestPayRunHasErrors()
        {
            Guid? dataFileId = Context.CompanyLicence.DataFileGuid;
            string stpPayEventStatusUrl = Context.HuxleyConfigurationSettings.StpPayEventStatusUrl;
            string authToken = GetAuthToken();

            return _singleTouchPayrollService.GetIsLatestPayRunHasErrors(
                stpPayEventStatusUrl,
                authToken,
                5,
                dataFileId);
        }

        /// <summary>
        /// Asks the STP service whether the ATO error alert should be shown for the given pay run
        /// id. It uses the same URL, token and data file id as IsLatestPayRunHasErrors.
        /// </summary>
        public bool GetShouldShowATOErrorAlert(Guid? payRunId)
        {
            Guid? dataFileId = Context.CompanyLicence.DataFileGuid;
            string stpPayEventStatusUrl = Context.HuxleyConfigurationSettings.StpPayEventStatusUrl;
            string authToken = GetAuthToken();

            return _singleTouchPayrollService.GetShouldShowATOErrorAlert(
                stpPayEventStatusUrl,
                authToken,
                dataFileId,
                payRunId);
        }

        /// <summary>
        /// OK carries the "View Payroll Reporting" label and Cancel the "Cancel" label. The method
        /// is virtual, so a subclass can replace the dialog.
        /// </summary>
        public virtual DialogResult ShowATOErrorAlert()
        {
            return _messageBoxAlert.Show(
                MessageBoxAlertType.Information,
                Languages.Latest_Payrun_STP_Error_Message,
                Languages.Latest_Payrun_STP_Error_Title,
                MessageBoxAlertButtons.OKCancel,
                "View Payroll Reporting",
                null,
                "Cancel");
        }

        /// <summary>
        /// Returns false only when no auth token is available. Otherwise it sends all pay events
        /// and returns true whether or not the send throws
        /// HuxleySingleTouchPayrollServiceException; exceptions of other types still propagate.
        /// </summary>
        public bool CanLaunchPayrollReportingPortal()
        {
            var authToken = GetAuthToken();
            if (string.IsNullOrWhiteSpace(authToken)) return false;
            try
            {
                Context.SendAllPayEvents(authToken);
            }
            catch (HuxleySingleTouchPayrollServiceException)
            {
                return true;
            }
            return true;
        }

        internal SelectPayPeriodController(IMessageBoxAlert messageBoxAlert, ISingleTouchPayrollService singleTouchPayrollService, IBrowserUtility browserUtility)
        {
            _messageBoxAlert = messageBoxAlert;
            _singleTouchPayrollService = singleTouchPayrollService;
            _browserUtility = browserUtility;
        }

        /// <summary>
        /// Checks validation results in a fixed order, and the first matching case decides the
        /// outcome. Secondary codes 6083 and 6081 are handled even when errors are present, while
        /// 6082 and 6084 are handled only when no result has Error severity. Anything else falls
        /// through to the base handling. Returning Retry makes BuildPayRun start the pay run again.
        /// </summary>
        protected override ValidationResult HandleSaveValidationResults(IEnumerable<IUIValidationResult> uiValidationResults)
        {
            if (uiValidationResults.Any(x => (int)x.SecondaryCode == 6083 && x.Severity == Severity.Information))
            {
                // When the user preference turns the outdated tax tables prompt off, code 6083
                // passes without a dialog; otherwise cancelling the dialog blocks the pay run.
                if (Context.UserPreferences.PromptForOldTaxTables == false) return ValidationResult.Valid;

                var entityInfo = new EntityInfo(null, null, EditMode.NoEdit);
                return (DialogResult)Presenter.ShowUIViewDialog(UIViewType.OutdatedTaxTables, entityInfo) == DialogResult.Cancel
                    ? ValidationResult.Invalid
                    : ValidationResult.Valid;
            }
            // Code 6081 always stops the pay run, after an OK-only message.
            if (uiValidationResults.Any(x => (int)x.SecondaryCode == 6081 && x.Severity == Severity.Information))
            {
                // show non blocking message
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.TaxTable_NotExists_Message, MessageBoxAlertButtons.OK);
                return ValidationResult.Invalid;
            }

            if (!uiValidationResults.Any(x => x.Severity == Severity.Error))
            {
                // Yes accepts the outdated tax tables and lets the pay run go on; any other answer
                // stops it. The link in the box opens the outdated tax tables help page.
                if (uiValidationResults.Any(x => (int)x.SecondaryCode == 6082 && x.Severity == Severity.Information))
                {
                    var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.TaxTable_Outdated_Message,
                        Languages.UnableTo_Update_TaxTables, MessageBoxAlertButtons.YesNo, Languages.Use_Outdated_Tax_Tables_Message,
                        string.Empty, "Cancel", Languages.VerifyBankAccount_LearnMoreUrl, 25, 50, () => _browserUtility.LaunchWebBrowser(Constants.OutdatedTaxTablesHelp));

                    return dialogResult == DialogResult.Yes ? ValidationResult.Valid : ValidationResult.Invalid;
                }

                if (uiValidationResults.Any(x => x.Severity == Severity.Information && (int)x.SecondaryCode == 6084))
                {
                    var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.TaxTable_Download_Failure, Languages.TaxTable_Update_Failed,
                        MessageBoxAlertButtons.RetryNoCancel, "Retry", Languages.Use_Outdated_Tax_Tables_Message,
                        "Cancel", Languages.VALNEVIK_Support, 215, 40, () => _browserUtility.LaunchWebBrowser(Constants.VALNEVIK_ContactUs_Website));

                    // The buttons map as follows: Yes, labelled Retry, returns Retry so
                    // BuildPayRun starts again; No, labelled to use outdated tables, returns
                    // Valid; Cancel returns Invalid. Any other result also returns Invalid.
                    switch (dialogResult)
                    {
                        case DialogResult.Cancel:
                            return ValidationResult.Invalid;
                        case DialogResult.Yes:
                            return ValidationResult.Retry;
                        case DialogResult.No:
                            return ValidationResult.Valid;
                    }

                    return ValidationResult.Invalid;
                }
            }

            return base.HandleSaveValidationResults(uiValidationResults);
        }

        /// <summary>
        /// Validates the filter's PaymentFrequency property once the container is ready, getting
        /// the property name from ObjectDescriber instead of a string literal.
        /// </summary>
        public ValidationState ValidateAfterContainerInitialized()
        {
            return Validate(DataRecord.Filter, ObjectDescriber.GetName(() => DataRecord.Filter.PaymentFrequency));
        }

        /// <summary>
        /// Narrows the base context to the pay run context, which every pay run operation here goes
        /// through.
        /// </summary>
        public IPayRunContext Context => (IPayRunContext)base.Context;

        /// <summary>
        /// Gates ReloadPayrollTimesheetSummaries: when timesheets are off in the company
        /// preferences, no load is started.
        /// </summary>
        public bool ShowTimeSheets => Context.CompanyPreferences.UseTimesheets;

        /// <summary>
        /// Normalises the container's pay run parameters before handing them to the base controller
        /// as the data object.
        /// </summary>
        public override VALNEVIK.Huxley.API.DTO.IPayRunParameters GetDataObject()
        {
            return PayRunParametersInitializer.Normalize(Context.GetContainerObject().PayRunParameters);
        }

        public IList<UIPayrollTimesheetSummary> TimesheetsSummaries
        {
            get
            {
                // The field is assigned before BuildPayrollTimesheetSummaries runs because that
                // method reads this property again; in the other order the getter would recurse.
                if (_timesheetsSummaries == null)
                {
                    _timesheetsSummaries = new BindingList<UIPayrollTimesheetSummary>();
                    BuildPayrollTimesheetSummaries();
                }

                return _timesheetsSummaries;
            }
        }

        /// <summary>
        /// Refills the summary list from the container's timesheet summary projections, wrapping
        /// each one in a UI model that is set up for binding. It does nothing once the controller
        /// is disposed, and leaves the list empty when the container has no summaries.
        /// </summary>
        internal void BuildPayrollTimesheetSummaries()
        {
            if (Disposed) return;
            TimesheetsSummaries.Clear();

            var payRunContainer = Context.GetContainerObject();

            if (payRunContainer.PayrollTimesheetSummaries == null) return;

            foreach (var projection in payRunContainer.PayrollTimesheetSummaries)
            {
                var uiPayrollTimesheetSummary = new UIPayrollTimesheetSummary(projection);

                SetupUIModel(uiPayrollTimesheetSummary);

                TimesheetsSummaries.Add(uiPayrollTimesheetSummary);
            }
        }

        /// <summary>
        /// Starts an asynchronous timesheet load, but only when timesheets are used. Any earlier
        /// worker is asked to cancel and is replaced; its own completion handler still runs,
        /// detaches its handlers and disposes it.
        /// </summary>
        public void ReloadPayrollTimesheetSummaries()
        {
            if (ShowTimeSheets == false) return;

            WorkStarting();

            if (TimesheetsBackgroundWorker != null)
            {
                TimesheetsBackgroundWorker.CancelAsync();
            }

            // WorkerSupportsCancellation lets a later reload call CancelAsync on this worker.
            TimesheetsBackgroundWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            TimesheetsBackgroundWorker.DoWork += TimesheetsDoWork;
            TimesheetsBackgroundWorker.RunWorkerCompleted += TimesheetsRunWorkerCompleted;

            TimesheetsBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread and loads timesheets into the context for the current
        /// parameters. On failure it signals load completion and rethrows so the worker reports the
        /// error. If the controller is already disposed, the exception is dropped instead.
        /// </summary>
        private void TimesheetsDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Context.LoadTimeSheets(DataRecord.BusinessObject);
            }
            catch (Exception)
            {
                if (Disposed) return;
                InvokeOnDataListLoadCompleted();
                throw;
            }
        }

        /// <summary>
        /// Runs when a worker finishes. If the worker was not cancelled, it rebuilds the summary
        /// list from the loaded data and signals completion. Each worker unhooks itself here and is
        /// disposed, and the field is cleared only if no newer worker has replaced it.
        /// </summary>
        private void TimesheetsRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                BuildPayrollTimesheetSummaries();
                InvokeOnDataListLoadCompleted();
            }

            var worker = sender as BackgroundWorker;
            if (worker == null) return;

            worker.DoWork -= TimesheetsDoWork;
            worker.RunWorkerCompleted -= TimesheetsRunWorkerCompleted;
            worker.Dispose();
            if (TimesheetsBackgroundWorker == worker) TimesheetsBackgroundWorker = null;
        }

        public void ReloadTimesheetSummariesBasedOnEmployeeSelection()
        {
            // Reloads only when ProcessEmployeeOption is 0; any other option returns without
            // loading.
            if (DataRecord.Filter.ProcessEmployeeOption != 0) return;
            ReloadPayrollTimesheetSummaries();
        }

        /// <summary>
        /// Returns true at once when the context already has an active pay run. Otherwise, under a
        /// wait animation, it starts the pay run with the parameters and the lines of the checked
        /// timesheets, and merges the service results with the local ones. It repeats the start
        /// while HandleSaveValidationResults returns Retry, and returns true only for Valid.
        /// </summary>
        public bool BuildPayRun()
        {
            if (Context.HasActivePayRun)
            {
                return true;
            }

            using (Context.Presenter.CreateWaitAnimation(""))
            {
                var unprocessedTimesheets = CreateUnprocessedTimesheets();

                ValidationResult handleSaveValidationResults;
                do
                {
                    // OrderBy followed by Reverse puts the highest severity first.
                    var validationResults = Context.StartPayRun(DataRecord.BusinessObject, unprocessedTimesheets).ValidationResults.OrderBy(a => a.Severity).Reverse().ToList();

                    List<IUIValidationResult> uiValdiationResults = Context.AddFullObjectIValidationResultsToUIValidationResults(validationResults);

                    // The record's local validation results are appended after the service
                    // results.
                    uiValdiationResults.AddRange(DataRecord.ValidationResultsLocal());

                    handleSaveValidationResults = HandleSaveValidationResults(uiValdiationResults);
                } while (handleSaveValidationResults == ValidationResult.Retry);

                return handleSaveValidationResults == ValidationResult.Valid;
            }
        }

        /// <summary>
        /// Before saving, only the record's local validation results are checked.
        /// </summary>
        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            return DataRecord.ValidationResultsLocal();
        }

        /// <summary>
        /// Saving this record means building the pay run.
        /// </summary>
        protected override bool SaveChangesProcessAllObjects(IEnumerable<IUIObject> filteredObjectsToSave)
        {
            return BuildPayRun();
        }

        /// <summary>
        /// Flattens the lines of every checked timesheet summary into one list. Reading
        /// TimesheetsSummaries first builds the list if it has not been built yet.
        /// </summary>
        private List<ITimesheetEntryCalculationProjection> CreateUnprocessedTimesheets()
        {
            return TimesheetsSummaries.Where(a =>
                a.Checked).SelectMany(a => a.BusinessObject.Lines).ToList();
        }

        /// <summary>
        /// Routes a property change by the object that changed, either the filter or the parameters
        /// record; changes to any other object get only the base handling.
        /// </summary>
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);

            if (e.ChangedObject.Equals(DataRecord.Filter))
            {
                OnPayRunFilterChanged(e.PropertyName);
            }

            if (e.ChangedObject.Equals(DataRecord))
            {
                OnPayRunParametersChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// Keeps dependent values consistent with the changed filter property. A frequency change
        /// recomputes the period start from the unchanged end date, and every handled property
        /// clears pay leave in advance.
        /// </summary>
        private void OnPayRunFilterChanged(string propertyName)
        {
            var filter = DataRecord.Filter;
            if (propertyName == ObjectDescriber.GetName(() => filter.PaymentFrequency))
            {
                DataRecord.PayPeriodStart = GetPayPeriodStartDate(DataRecord.PayPeriodEnd, DataRecord.Filter.PaymentFrequency);
                ResetPayLeaveInAdvance();
            }
            else if (propertyName == ObjectDescriber.GetName(() => filter.ProcessEmployeeOption))
            {
                ResetPayLeaveInAdvance();

                // Filtered with no employee chosen clears the timesheet list, since there is
                // nothing to show; switching to All drops any chosen employee.
                if ((filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered)
                    && (filter.EmployeeId == null)
                    )
                {
                    TimesheetsSummaries.Clear();
                }
                else if (filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.All)
                {
                    filter.EmployeeId = null;
                }
            }
            else if (propertyName == ObjectDescriber.GetName(() => filter.EmployeeId))
            {
                ResetPayLeaveInAdvance();
            }
        }

        /// <summary>
        /// For an offline file, the frequency resets to Weekly only if the user confirms. For an
        /// online file, the frequency always resets, and OK also opens the new pay run page for
        /// this file in the web app.
        /// </summary>
        public void HandleFinalPay()
        {
            if (!Context.IsOnlineFile)
            {
                if (ShowOfflineFileFinalPayAlert() == DialogResult.OK)
                {
                    ResetPaymentFrequency();
                }
                return;
            }

            var result = ShowOnlineFileFinalPayAlert();
            
            ResetPaymentFrequency();

            if (result == DialogResult.OK)
            {
                // GetValueOrDefault puts an empty Guid in the address when the licence has no data
                // file id.
                var url = $"{ValnevikAppUrl}#/au/{Context.CompanyLicence.DataFileGuid.GetValueOrDefault()}/payRun/new";
                _browserUtility.LaunchWebBrowser(url);
            }
        }

        /// <summary>
        /// Opens the STP transition preparation page for this file in the web app.
        /// </summary>
        public void RedirectToStpTransitionPreparation()
        {
            var url = $"{ValnevikAppUrl}#/au/{Context.CompanyLicence.DataFileGuid.GetValueOrDefault()}/stp/transition/preparation";
            _browserUtility.LaunchWebBrowser(url);
        }

        /// <summary>
        /// Picks the message by the final pay LSL feature flag. The box has only an OK button, and
        /// its two link actions open the process final pay page and the offline file learn more
        /// page.
        /// </summary>
        private DialogResult ShowOfflineFileFinalPayAlert()
        {
            string message;
            if (IsArlPayrollFinalPayLSLEnabled)
            {
                message = Languages.SelectPayPeriod_FinalPayCheck_OfflineFile_Message;
            }
            else
            {
                message = Languages.Deprecating_SelectPayPeriod_FinalPayCheck_OfflineFile_Message;
            }

            return _messageBoxAlert.Show(
                MessageBoxAlertType.Question,
                message,
                Languages.SelectPayPeriod_FinalPayCheck_OfflineFile_Title,
                MessageBoxAlertButtons.OK,
                null,
                Languages.MessageBoxAlert_Close,
                null,
                null,
                new List<Action>
                {
                    () => _browserUtility.LaunchWebBrowser(Constants.SelectPayPeriod_FinalPayCheck_ProcessFinalPayUrl),
                    () => _browserUtility.LaunchWebBrowser(Constants.SelectPayPeriod_FinalPayCheck_OfflineFile_LearnMoreUrl)
                });
        }

        /// <summary>
        /// Chooses the message by the same feature flag as the offline alert, but uses OK/Cancel
        /// buttons and one link action to the process final pay page.
        /// </summary>
        private DialogResult ShowOnlineFileFinalPayAlert()
        {
            string message;
            if (IsArlPayrollFinalPayLSLEnabled)
            {
                message = Languages.SelectPayPeriod_FinalPayCheck_OnlineFile_Message;
            }
            else
            {
                message = Languages.Deprecating_SelectPayPeriod_FinalPayCheck_OnlineFile_Message;
            }
            return _messageBoxAlert.Show(
                MessageBoxAlertType.Question,
                message,
                Languages.SelectPayPeriod_FinalPayCheck_OnlineFile_Title,
                MessageBoxAlertButtons.OKCancel,
                Languages.SelectPayPeriod_FinalPayCheck_OnlineFile_OkButtonText,
                null,
                Languages.MessageBoxAlert_Close,
                null,
                new List<Action>
                {
                    () => _browserUtility.LaunchWebBrowser(Constants.SelectPayPeriod_FinalPayCheck_ProcessFinalPayUrl)
                });
        }

        /// <summary>
        /// A change to PayLeaveInAdvance calls LaunchLeaveInAdvance, which opens the dialog only
        /// when the flag is now on.
        /// </summary>
        private void OnPayRunParametersChanged(string propertyName)
        {
            if (propertyName == ObjectDescriber.GetName(() => DataRecord.PayLeaveInAdvance))
            {
                LaunchLeaveInAdvance();
            }
        }

        private void ResetPayLeaveInAdvance()
        {
            DataRecord.PayLeaveInAdvance = false;
        }

        private void ResetPaymentFrequency()
        {
            // Weekly is the value the filter falls back to after a final pay prompt.
            DataRecord.Filter.PaymentFrequency = EmployeePaymentFrequency.Weekly;
        }

        /// <summary>
        /// Sets the filter frequency from the employee's payroll details. EveryMonth maps to
        /// Contractors, and any other frequency is cast directly. When the frequency changes, the
        /// assignment is left to the PaymentFrequency branch of OnPayRunFilterChanged; when it is
        /// unchanged, the start date and leave flag are refreshed here and timesheets reloaded. A
        /// null id does nothing.
        /// </summary>
        public void UpdatePaymentFreqAndStartDateBasedOnEmployeeId(int? employeeId)
        {
            if (!employeeId.HasValue) return;

            var details = GetEmployeePayrollDetailsById(employeeId.Value);
            
            var frequency = (EmployeePaymentFrequency)details.PaymentFrequency;
            if (details.PaymentFrequency == FrequencyOfPay.EveryMonth)
            {
                frequency = EmployeePaymentFrequency.Contractors;
            }
            
            if (DataRecord.Filter.PaymentFrequency != frequency)
            {
                DataRecord.Filter.PaymentFrequency = frequency;
            }
            else
            {
                DataRecord.PayPeriodStart = GetPayPeriodStartDate(DataRecord.PayPeriodEnd, DataRecord.Filter.PaymentFrequency);
                ResetPayLeaveInAdvance();
                ReloadPayrollTimesheetSummaries();
            }
        }

        /// <summary>
        /// True for keys that edit a date value: up and down arrows, plus and minus from either
        /// keyboard area, and numeric keys.
        /// </summary>
        public bool IsPayPeriodDateModfied(Keys keyCode)
        {
            return keyCode == Keys.Up || keyCode == Keys.Down || keyCode == Keys.Oemplus || keyCode == Keys.Add ||
                    keyCode == Keys.OemMinus || keyCode == Keys.Subtract || IsNumericKey(keyCode);
        }

        /// <summary>
        /// Digits from the main row or the numeric keypad, plus the keypad decimal key.
        /// </summary>
        private static bool IsNumericKey(Keys key)
        {
            return (key >= Keys.D0 && key <= Keys.D9)
                   || (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                   || key == Keys.Decimal;
        }

        /// <summary>
        /// Throws NoDataFound when the lookup data cannot be loaded. Otherwise it returns the first
        /// entry with the given id, or null if none matches.
        /// </summary>
        private IEmployeePayrollDetailsLookup GetEmployeePayrollDetailsById(int employeeId)
        {
            IEnumerable<IEmployeePayrollDetailsLookup> employeePayrollDetailsLookupObjects;

            if (!Context.TryGetLookupDataWithRefresh(out employeePayrollDetailsLookupObjects))
            {
                throw new HuxleyUIException(UIExceptionCode.NoDataFound);
            }

            return employeePayrollDetailsLookupObjects.FirstOrDefault(x => x.EmployeeId == employeeId);
        }

        /// <summary>
        /// Always offers six frequencies in a fixed order with localised labels; Daily is added
        /// last, and only for STP Phase 2.
        /// </summary>
        public List<KeyValuePair<EmployeePaymentFrequency, string>> GetEmployeePayFreqList()
        {
            var payFreqList = new List<KeyValuePair<EmployeePaymentFrequency, string>>
            {
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.Weekly,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Weekly, ProductProfile)),
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.Fortnightly,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Fortnightly, ProductProfile)),
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.TwiceMonthly,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.TwiceMonthly, ProductProfile)),
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.Monthly,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Monthly, ProductProfile)),
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.Quarterly,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Quarterly, ProductProfile)),
                new KeyValuePair<EmployeePaymentFrequency, string>(
                    EmployeePaymentFrequency.Contractors,
                    EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Contractors, ProductProfile))
            };

            if (IsStpPhase2)
            {
                payFreqList.Add(new KeyValuePair<EmployeePaymentFrequency, string>(
                        EmployeePaymentFrequency.Daily,
                        EnumHelperExtensionMethods.GetLocalisedText(EmployeePaymentFrequency.Daily, ProductProfile))
                );
            }

            return payFreqList;
        }

        /// <summary>
        /// The reports factory is disposed when the report call returns.
        /// </summary>
        public void DisplayUnprocessedTimesheet()
        {
            using (var reportsFactory = RFFactory.GetReportsFactory())
            {
                DisplayUnprocessedTimesheets(reportsFactory, new RFDataParameterCollection());
            }
        }

        /// <summary>
        /// Fills the report parameters with the period dates, then with either the chosen employee
        /// id, when filtering by a selected employee, or the frequency as an int. It then records
        /// the run in telemetry and runs the report.
        /// </summary>
        internal void DisplayUnprocessedTimesheets(IReportsFactory reportsFactory, RFDataParameterCollection collection)
        {
            collection.Add("FROMDATE", DataRecord.PayPeriodStart);
            collection.Add("TODATE", DataRecord.PayPeriodEnd);

            if (DataRecord.Filter.ProcessEmployeeOption == (int)ProcessEmployeeOption.Filtered
                && DataRecord.Filter.SelectedEmployee != null)
            {
                collection.Add("EMPLOYEES", DataRecord.Filter.EmployeeId);
            }
            else
            {
                collection.Add("FREQUENCY", (int)DataRecord.Filter.PaymentFrequency);
            }

            ReportTracker.Track(ReportTypes.UnprocessedTimesheetEntries.ToString(), ReportInvokeAction.RunReport.ToString());

            reportsFactory.RunReport(ReportTypes.UnprocessedTimesheetEntries, collection);
        }

        /// <summary>
        /// Opens the timesheet view in edit mode for the summary's employee and start date; a null
        /// summary does nothing.
        /// </summary>
        public void LaunchTimesheet(UIPayrollTimesheetSummary timesheetSummary, BeginNotificationRefreshMethod refreshMethod)
        {
            if (timesheetSummary == null)
                return;

            var entityInfo = new EntityInfo(typeof(UIPayrollTimesheetSummary), null, EditMode.Edit, timesheetSummary.EmployeeId, timesheetSummary.StartDate);
            Context.Presenter.ShowUIView(UIViewType.PayrollTimesheet, entityInfo, refreshMethod);
        }

        /// <summary>
        /// Shows the leave in advance dialog over the parameters only while the flag is set.
        /// Afterwards it raises a change for PayLeaveInAdvanceText so the label re-reads the
        /// period.
        /// </summary>
        public void LaunchLeaveInAdvance()
        {
            if (!DataRecord.PayLeaveInAdvance)
                return;

            var entityInfo = new EntityInfo(typeof(IPayRunParameters), null, DataRecord.BusinessObject);
            Context.Presenter.ShowUIViewDialog(UIViewType.PayLeaveInAdvanceParameters, entityInfo);
            InvokePropertyChanged(this, "PayLeaveInAdvanceText");
        }

        /// <summary>
        /// Opens the advanced filter dialog. A result that is not an IPayRunFilter leaves the
        /// filter as it is; otherwise the filter is updated and timesheets are reloaded.
        /// </summary>
        public void LaunchAdvancedFilters()
        {
            var entityInfo = new EntityInfo(typeof(IPayRunFilter), null, DataRecord.Filter.BusinessObject);
            if (!(Context.Presenter.ShowUIViewDialog(UIViewType.PayRunFilterDetails, entityInfo) is IPayRunFilter payRunFilter))
                return;

            DataRecord.Filter.UpdateAdvancedFilters(payRunFilter);

            ReloadPayrollTimesheetSummaries();
        }

        /// <summary>
        /// Formats the label from the leave in advance period and the filter's frequency text.
        /// </summary>
        public string PayLeaveInAdvanceText => string.Format(Languages.PayLeaveAdviceLabelText, DataRecord.LeaveInAdvance.LeaveInAdvancePeriod, DataRecord.Filter.PaymentFrequency.GetText());

        /// <summary>
        /// Derives an inclusive period start from the end date. Weekly, Contractors and Daily go
        /// back 6 days, giving 7 days; Fortnightly goes back 13. Monthly and Quarterly step back
        /// whole months and add a day, so an end on the 31st after a 30-day month gives the 1st of
        /// the end month. TwiceMonthly uses the length of the end month: 28 days goes back 13 (28th
        /// gives 15th), 29 or 30 days go back 14, and 31 days go back 15 (31st gives 16th). Any
        /// other value throws.
        /// </summary>
        public static DateTime GetPayPeriodStartDate(DateTime payPeriodEnd, EmployeePaymentFrequency paymentFrequency)
        {
            switch (paymentFrequency)
            {
                case EmployeePaymentFrequency.Weekly:
                case EmployeePaymentFrequency.Contractors:
                case EmployeePaymentFrequency.Daily:
                    return payPeriodEnd.AddDays(-6);
                case EmployeePaymentFrequency.Fortnightly:
                    return payPeriodEnd.AddDays(-13);
                case EmployeePaymentFrequency.Monthly:
                    return payPeriodEnd.AddMonths(-1).AddDays(1);
                case EmployeePaymentFrequency.TwiceMonthly:
                    var daysInMonth = DateTime.DaysInMonth(payPeriodEnd.Year, payPeriodEnd.Month);
                    if (daysInMonth == 28)
                    {
                        return payPeriodEnd.AddDays(-13);
                    }
                    if (daysInMonth < 31)
                    {
                        return payPeriodEnd.AddDays(-14);
                    }
                    return payPeriodEnd.AddDays(-15);
                case EmployeePaymentFrequency.Quarterly:
                    return payPeriodEnd.AddMonths(-3).AddDays(1);
                default:
                    throw new ArgumentOutOfRangeException(nameof(paymentFrequency));
            }
        }

        /// <summary>
        /// Clears the controller data, then builds fresh parameters with new filter and leave in
        /// advance objects. It normalises them and starts them as the context's pay run, and only
        /// then clears any saved pay run document parameters.
        /// </summary>
        public void ResetToNewPayrun()
        {
            ResetData();
            var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();

            parameters = PayRunParametersInitializer.Normalize(parameters);

            Context.InitiatePayRun(parameters);

            Context.ResetSavedPayRunDocumentParameters();
        }

        public void ResetHasActivePayrun()
        {
            Context.ResetHasActivePayrun();
        }

        /// <summary>
        /// True when the pay run container holds saved pay run document parameters; false as well
        /// when there is no container.
        /// </summary>
        public bool IsSavedPayRunDocument => Context.GetContainerObject()?.SavedPayRunDocumentParameters != null;

        public bool IsStpPhase2 => Context.IsStpPhase2;

        public bool IsArlPayrollFinalPayLSLEnabled => Context.FeatureIsEnabled(Features.ArlPayrollFinalPayLSLMigration);

        public bool IsStpEnabled => Context.IsStpRegistered;

        /// <summary>
        /// Runs the STP readiness check under a wait animation. It returns true only when problems
        /// were found and the user chose Update details, after the readiness modal has been opened
        /// with those results. Choosing Continue, or finding no problems, returns false.
        /// </summary>
        public bool IsShowReadinessCheckErrors()
        {
            IEnumerable<IValidationResult> prePayrunStpResults;
            using (Context.Presenter.CreateWaitAnimation(""))
            {
                prePayrunStpResults = Context.ValidatePayrunForStp(null);
            }

            if (prePayrunStpResults.Any())
            {
                var dialogResult = _messageBoxAlert.Show(
                    MessageBoxAlertType.Information, 
                    Languages.SingleTouchPayroll_PrePayrun_ReadinessCheck_Message,
                    Languages.SingleTouchPayroll_PrePayrun_ReadinessCheck_Title,
                    MessageBoxAlertButtons.OKCancel, 
                    "Update details",
                    "",
                    "Continue");

                if (dialogResult == DialogResult.OK)
                {
                    var entityInfo = new EntityInfo(null, null, EditMode.New, prePayrunStpResults);
                    Context.Presenter.ShowUIView(UIViewType.SingleTouchPayrollReadinessCheckModal, entityInfo);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Acts only when STP is registered but not Phase 2. Online files get the connect message
        /// and, unless the user closes it, the STP transition page. Offline files get the offline
        /// message and a help page. Cancel closes the box without doing anything else.
        /// </summary>
        public virtual void HandleShowStpReportingNotConnectedModal()
        {
            if (IsStpEnabled && !IsStpPhase2)
            {
                string url = "https://help.payroll.example/wiki/x/LoBW";

                var bodyMessage = Context.IsOnlineFile == true ?
                        Languages.SingleTouchPayroll_NotConnected_OnlineFile_Message :
                        Languages.SingleTouchPayroll_NotConnected_OfflineFile_Message;

                var actionButton = Context.IsOnlineFile == true ? "Connect to STP Phase 2" : "Learn about online files";

                var dialogResult = _messageBoxAlert.Show(
                    MessageBoxAlertType.Question,
                    bodyMessage,
                    Languages.SingleTouchPayroll_NotConnected_Title,
                    MessageBoxAlertButtons.OKCancel,
                    actionButton,
                    "",
                    "Close");

                if (dialogResult == DialogResult.Cancel)
                {
                    return;
                }

                if (Context.IsOnlineFile == true)
                {
                    RedirectToStpTransitionPreparation();
                }
                else
                {
                    _browserUtility.LaunchWebBrowser(url);
                }
            }
        }

        /// <summary>
        /// Checks in order: STP is registered and on Phase 2; the latest pay run has errors and a
        /// non-empty id; and the service says the alert should show for that id. Any failed check
        /// returns false, so the two service calls are made only for Phase 2 files.
        /// </summary>
        public virtual bool IsShowATOErrorAlertModal()
        {
            if (!IsStpEnabled)
            {
                return false;
            }

            if (!IsStpPhase2)
            {
                return false;
            }

            var errorResult = IsLatestPayRunHasErrors();
            if (!errorResult.Item1 || errorResult.Item2 == null || errorResult.Item2 == Guid.Empty)
            {
                return false;
            }

            if (!GetShouldShowATOErrorAlert(errorResult.Item2))
            {
                return false;
            }

            return true;
        }
    }
}
