/*
 * Controls the process payroll screen on top of the pay run context's container. Its main gate,
 * CanLoadProcessPayroll, initiates a pay run container and decides whether the screen may open.
 * Payroll setup and an employee card must exist, and STP phase 2 companies also need an access
 * token and a ready previous id. An active old-stack pay run is offered as a PDF report and then
 * deleted, a pending super rate change assistant takes over, and a saved pay run document may be
 * continued or discarded. Other members launch views, read lock period and STP settings, and send
 * pay events.
 */
using System;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.API.Exception;
using VALNEVIK.Huxley.ApplicationServices.Container.API.Results;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.API;
using Huxley.PresentationDomain.Authority;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Spoolers;
using VALNEVIK.Huxley.UI.Controllers.Spoolers.ARLive;
using VALNEVIK.Huxley.UI.Controllers.VersionIndependent.Navigation;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.Reports.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.Supers;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Win32;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.Reports;
using VALNEVIK.Huxley.RF.API.Utilities;
using VALNEVIK.Huxley.RF.Framework;
using AutoTaskServiceParameter = VALNEVIK.Huxley.LiveServices.API.Services.Parameters.AutoTaskServiceParameter;
using EmployeeHeader = VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive.EmployeeHeader;
using HuxleyApplicationException = VALNEVIK.Huxley.API.HuxleyApplicationException;
using IStpBaseController = VALNEVIK.Huxley.UI.Controllers.Base.IStpBaseController;
using STPError = VALNEVIK.Huxley.UI.Controllers.Dto.STPError;
using UIDocumentByProcessPayrollClass = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive.UIDocumentByProcessPayrollClass>;
using UIWaitCursor = VALNEVIK.Huxley.UI.Model.Facades.UIWaitCursor;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.API.Services.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class ProcessPayrollController : BaseControllerBusinessObject<IPayRun, UIPayRun>, IStpBaseController
    {
        /// <summary>
        /// Shows every dialog raised by CanLoadProcessPayroll, and the DialogResult it returns
        /// drives the old-stack and report branches.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Invoked each time a report is needed; the factory it returns is disposed after use.
        /// </summary>
        private readonly Func<IReportsFactory> _reportFactory;
        /// <summary>
        /// Stays null until IsStpPhase2 is first read, then holds the company property result for
        /// the rest of the controller's life.
        /// </summary>
        private bool? _stpPhase2Registration;

        /// <summary>
        /// Uses a new MessageBoxAlert and RFFactory.GetReportsFactory; the internal constructor
        /// lets callers supply these values and an authenticator.
        /// </summary>
        public ProcessPayrollController() : this(new MessageBoxAlert(), RFFactory.GetReportsFactory)
        {
        }

        internal ProcessPayrollController(
            IMessageBoxAlert messageBoxAlert,
            Func<IReportsFactory> reportFactory, IIdamAuthenticator idamAuthenticator = null)
        {
            _messageBoxAlert = messageBoxAlert;
            _reportFactory = reportFactory;
            _idamAuthenticator = idamAuthenticator;
        }

        /// <summary>
        /// Hides the base Context behind the pay run context type; the cast throws
        /// InvalidCastException if the base context is of another kind.
        /// </summary>
        public IPayRunContext Context
        {
            get
            {
                return (IPayRunContext)base.Context;
            }
        }

        public override IPayRun GetDataObject()
        {
            // The data object is the pay run held by the context's container at the time of the
            // call.
            return this.Context.GetContainerObject().PayRun;
        }

        public void ResetDataRecord()
        {
            // The flag is set only around ResetData, so the record is reset without resetting the
            // context container. Clearing it afterwards lets later resets behave normally.
            OnResetDataSuppressResetContextContainer = true;
            ResetData();
            OnResetDataSuppressResetContextContainer = false;
        }

        /// <summary>
        /// Get whether the pay run has an active pay run
        /// </summary>
        public bool HasActivePayrun
        {
            get
            {
                return Context.GetContainerObject().HasActivePayrun;
            }
        }

        /// <summary>
        /// Get whether employee payment template exists
        /// </summary>
        public bool HasEmployeePaymentTemplate
        {
            get
            {
                // True when the container holds at least one employee payment template.
                return Context.GetContainerObject().EmployeePaymentTemplates.Any();
            }
        }

        /// <summary>
        /// Show the payslip preview view and send payslip options view
        /// </summary>
        public void LaunchPrintEmailPaySlips()
        {
            // No data objects are passed, and the options view opens in silent add mode.
            var entInfo = new EntityInfo(null, null, EditMode.AddSilent);
            Context.Presenter.ShowUIView(UIViewType.PayRun_PayslipOptionsView, entInfo);
        }

        /// <summary>
        /// Show the supperannuation popup within the processed payrun.
        /// </summary>
        public void LaunchPaySuperannuation()
        {
            Context.Presenter.ShowUIView(UIViewType.PaySuperannuationModal, new EntityInfo(EditMode.AddSilent));
        }

        public void LaunchSupportNoteForOldStackPayRun()
        {
            Win32Wrapper.LaunchWebBrowser(
                Constants.ProcessPayrollMessaging_OldPayRunSupportNoteWebsite);
        }

        /// <summary>
        /// Returns false when the screen must not open. This method shows no message itself when
        /// setup is incomplete, no employee card exists or the token is blank.
        /// </summary>
        public bool CanLoadProcessPayroll()
        {
            // A fresh parameter set with new, empty filter and leave-in-advance parts is passed
            // through Normalize, and its result replaces the set before the pay run is initiated.
            var parameters = ARLiveDynamicType<IPayRunParameters>.NewInstance();
            parameters.Filter = ARLiveDynamicType<IPayRunFilter>.NewInstance();
            parameters.LeaveInAdvance = ARLiveDynamicType<IPayRunLeaveInAdvance>.NewInstance();

            parameters = PayRunParametersInitializer.Normalize(parameters);
            // The container is initiated before any check because the setup status, the old-stack
            // pay run, the super assistant flag and the saved document parameters are all read
            // from it.
            var payrunContainer = Context.InitiatePayRun(parameters);

            if (PayrollLaunchUtility.IsPayrollSetupComplete(payrunContainer.PayrollSetupStatus)
                && PayrollLaunchUtility.IsEmployeeCardExists())
            {
                var containerService = Context.CreateService<IProcessPayrollContainerService>();


                // Because of short-circuit evaluation, phase 2 status is read and cached only for
                // STP registered companies.
                if (IsStpEnabled && IsStpPhase2)
                {
                    var idamAccessToken = GetAuthToken();
                    
                    if (String.IsNullOrWhiteSpace(idamAccessToken))
                        return false;
                    
                    // Needs a non-blank token. When the service reports that the previous id is
                    // not ready, an error message is shown and loading stops.
                    var isStpPreviousBmsIdReady = containerService.GetIsStpPreviousBmsIdReady(idamAccessToken);

                    if (!isStpPreviousBmsIdReady)
                    {
                        _messageBoxAlert.Show(MessageBoxAlertType.Error,
                            Languages.ProcessPayrollController_MessageBox_IsStpPreviousBmsIdReadyMessage,
                            Languages.ProcessPayrollController_MessageBox_IsStpPreviousBmsIdReadyTitle,
                            MessageBoxAlertButtons.Ok, null, Languages.MessageBoxAlert_Close);

                        return false;
                    }
                }
                // An active old-stack pay run must be handled before going on. Cancel stops
                // loading, Yes first produces a report, and any other result goes straight to
                // deleting that pay run.
                if (payrunContainer.ActivePayRunOldStack != null)
                {
                    var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Error,
                        Languages.ProcessPayrollController_OldStackActivePayRunMessage,
                        Languages.ProcessPayrollController_OldStackActivePayRunTitle,
                        MessageBoxAlertButtons.OkRetryCancelHelp, Languages.ProcessPayrollController_MessageBox_SaveReport,
                        Languages.ProcessPayrollController_MessageBox_NewPayRun,
                        Languages.MessageBoxAlert_Cancel,
                        Languages.ProcessPayrollController_MessageBox_SupportNoteHyperlink,
                        hyperLinkFormat:MessageBoxAlertFormat.UnderLinedAndColored,
                        hyperLinkColor:MessageBoxAlertColor.Purple,
                        hyperLinkAction: LaunchSupportNoteForOldStackPayRun);

                    if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return false;
                    }

                    if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The reports factory is disposed when the block ends, whichever branch is
                        // taken.
                        using (var reports = _reportFactory.Invoke())
                        {
                            // The report is parameterised by the old-stack pay run id and its
                            // period start and end; the id is non-null here because this branch is
                            // entered only when it is set.
                            var parameterCollection = new RFDataParameterCollection
                            {
                                {"PAYRUNID", payrunContainer.ActivePayRunOldStack},
                                {"PERIODSTART", payrunContainer.ActivePayRunOldStackParameters.PayPeriodStart},
                                {"PERIODEND", payrunContainer.ActivePayRunOldStackParameters.PayPeriodEnd}
                            };

                            var currentDateTime = DateTime.Now;
                            // The name joins day, month and year, then hour, minute and second,
                            // each without padding, all taken from local time.
                            var fileName = $"VALNEVIK_SavedPayRun_{currentDateTime.Day}{currentDateTime.Month}{currentDateTime.Year}_{currentDateTime.Hour}{currentDateTime.Minute}{currentDateTime.Second}.pdf";
                            // The PDF is written to the current user's Desktop folder.
                            var filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);

                            try
                            {
                                // True means the report was written, so it is opened; false means
                                // there was no data, which leads to a Retry/Cancel prompt.
                                if (reports.GeneratePdfReport(
                                    ReportTypes.PayrollPreviousPayRun,
                                    parameterCollection,
                                    filePath))
                                {
                                    Win32Wrapper.LaunchPdf(filePath);
                                }
                                else
                                {
                                    dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Information,
                                        Languages.ProcessPayrollController_MessageBox_SavedPayRunNoData,
                                            Languages.ProcessPayrollController_MessageBox_SavedPayRunNoDataTitle,
                                        MessageBoxAlertButtons.RetryCancel,
                                        Languages.ProcessPayrollController_MessageBox_NewPayRun, null,
                                        Languages.MessageBoxAlert_Close);

                                    // Cancel deletes the old-stack pay run and stops loading; any
                                    // other result falls through to the same deletion below and
                                    // loading continues.
                                    if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                                    {
                                        containerService.DeletePayRun(payrunContainer.ActivePayRunOldStack.Value);
                                        return false;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any exception while producing or opening the report ends up
                                // here. Cancel stops without deleting the old pay run, and any
                                // other result goes on to the deletion.
                                dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Error,
                                    Languages.ProcessPayrollController_MessageBox_UnableToDisplaySavedPayRunReport,
                                    Languages.ProcessPayrollController_MessageBox_UnableToDisplaySavedPayRunReportTitle,
                                    MessageBoxAlertButtons.RetryCancel,
                                    Languages.ProcessPayrollController_MessageBox_NewPayRun, null,
                                    Languages.MessageBoxAlert_Close);

                                if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    return false;
                                }
                            }
                        }

                    }
                    
                    // Reached after every outcome that does not return early, so loading never
                    // continues with the old-stack pay run still active.
                    containerService.DeletePayRun(payrunContainer.ActivePayRunOldStack.Value);
                }

                // The super rate change assistant takes over only when no pay run is active, and
                // the screen then does not open.
                if (!payrunContainer.HasActivePayrun && payrunContainer.IsLaunchSuperRateChangeAssistant)
                {
                    SuperRateChangeAssistantUtility.LaunchSuperRateChangeAssistant(Presenter, Context);
                    return false;
                }

                // A saved pay run document triggers the intro dialog, which is told whether the
                // document's payment date falls in a locked period.
                if (payrunContainer.SavedPayRunDocumentParameters != null)
                {
                    var loadSavedPayRunParams = new LoadSavedPayRunParams(
                        payrunContainer.SavedPayRunDocumentParameters.PaymentDate,
                        payrunContainer.SavedPayRunDocumentParameters.PayPeriodStart,
                        payrunContainer.SavedPayRunDocumentParameters.PayPeriodEnd,
                        InLockedPeriod(payrunContainer.SavedPayRunDocumentParameters.PaymentDate));

                    var entInfo = new EntityInfo(null, null, EditMode.AddSilent, loadSavedPayRunParams);

                    var uiResult = Presenter.ShowUIViewDialog(UIViewType.LoadSavedPayRunIntro, entInfo);
                    // A null result counts as cancel. A non-null result of any other type skips
                    // the switch, and loading continues.
                    if (uiResult != null)
                    {
                        if (uiResult is LoadSavedPayRunResult result)
                        {
                            switch (result)
                            {
                                case LoadSavedPayRunResult.Cancelled:
                                    return false;
                                case LoadSavedPayRunResult.Discard:
                                    // Discard deletes the saved document before continuing, while
                                    // Continue loads it into the context instead.
                                    Context.DeletePayRunDocument();
                                    break;
                                case LoadSavedPayRunResult.Continue:
                                    Context.LoadPayRunDocument();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        public bool InLockedPeriod(DateTime paymentDate)
        {
            var lockPeriodDate = GetLockPeriodDate();
            // Locked only when lock periods are enabled and the payment day is strictly before the
            // lock day; times of day are ignored. A payment one day before the lock date is
            // locked, but one on the lock date is not.
            return lockPeriodDate != null && paymentDate.Date.CompareTo(lockPeriodDate.Value.Date) < 0;
        }

        public DateTime? GetLockPeriodDate()
        {
            // Null whenever lock periods are off, whatever LockDate holds.
            return Context.CompanyPreferences.LockPeriods ? Context.CompanyPreferences.LockDate : null;
        }

        public bool IsStpEnabled
        {
            get
            {
                return Context.IsStpRegistered;
            }
        }

        public string ValnevikAppUrl
        {
            get
            {
                const string DefaultValnevikAppURL = "https://app.example/";
                // Reads the ValnevikAppUrl app setting, passing a built-in address as the default
                // value.
                return ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", DefaultValnevikAppURL);
            }
        }

        public bool IsStpPhase2
        {
            get
            {
                if (this._stpPhase2Registration == null)
                {
                    _stpPhase2Registration = GetStpPhase2Registration();
                }
                return _stpPhase2Registration.Value;
            }
        }

        /// <summary>
        /// Requires STP registration and a non-blank token, then sends all pay events with that
        /// token. Phase 2 status is not consulted.
        /// </summary>
        public bool CanLaunchPayrollReportingPortal()
        {
            if(!IsStpEnabled)
                return false;

            var idamAccessToken = GetAuthToken();

            if (String.IsNullOrWhiteSpace(idamAccessToken))
                return false;
                    
            Context.SendAllPayEvents(idamAccessToken);

            return true;
        }

        private bool GetStpPhase2Registration()
        {
            // False unless the company property is a boolean property whose value is true; a
            // missing property or a property of another type gives false.
            return Context.CreateService<ICompanyPropertyService>().GetProperty(
                KnownCompanyProperty.IsSingleTouchPayroll2019
            ) is ICompanyPropertyBool isRegistered ? isRegistered.Value : false;
        }

        /// <summary>
        /// Reading this property triggers the cached phase 2 lookup on first use.
        /// </summary>
        public bool ShouldShowStpReportingNotConnectedModal => !IsStpPhase2;
    }
}
