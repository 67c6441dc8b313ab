/*
 * Decides whether the Single Touch Payroll reporting portal may be launched and prepares the
 * ground for it. When the company is not yet registered, it runs a readiness check. A clean result
 * allows the launch, while errors lead to a dialog that can open the readiness check view with
 * those errors. When the company is registered, it instead resends all pay events using an
 * authentication token. The phase 2 flag is read once from a company property and cached for the
 * life of the controller. Onboarding results are passed to the context only while registration is
 * still outstanding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public partial class SingleTouchPayrollLandingController : BaseControllerBusinessObject<IPresentationPayrollService, Huxley.Presentation.API.PresentationEntities.IEmployeePaymentEventSummary, UIEmployeePaymentEventSummary>, ISingleTouchPayrollLandingController
    {
        /// <summary>
        /// Every dialog this controller raises goes through this alert; the internal constructor
        /// lets another implementation be supplied.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;

        public SingleTouchPayrollLandingController() : this(new MessageBoxAlert())
        {
        }

        /// <summary>
        /// When no authenticator is passed, AuthenticationHandler is set to null.
        /// </summary>
        internal SingleTouchPayrollLandingController(IMessageBoxAlert messageBoxAlert, IIdamAuthenticator idamAuthenticator = null) 
        {
            _messageBoxAlert = messageBoxAlert;
            AuthenticationHandler = idamAuthenticator;
        }
        public bool IsStpEnabled => Context.IsStpRegistered;
        public new ISingleTouchPayrollLandingContext Context => (ISingleTouchPayrollLandingContext)base.Context;
        public string ValnevikAppUrl => ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", "https://app.example/");

        /// <summary>
        /// Null means the company property has not been read yet; after the first read the value
        /// sticks, so later changes to the property are not seen by this controller.
        /// </summary>
        private bool? _stpPhase2Registration;
        public bool IsStpPhase2
        {
            get
            {
                if (_stpPhase2Registration == null)
                {
                    _stpPhase2Registration = GetStpPhase2Registration();
                }

                return _stpPhase2Registration.GetValueOrDefault();
            }
        }

        private bool GetStpPhase2Registration()
        {
            // Asks a company property service, created from the context, for the
            // CanCreateStp2Events property.
            var companyProperty = ((IServiceCreator)this.Context).CreateService<ICompanyPropertyService>(false)
                .GetProperty(KnownCompanyProperty.CanCreateStp2Events);

            // A missing property, or one that is not a boolean property, gives false.
            return ((companyProperty as VALNEVIK.Huxley.API.Entities.ICompanyPropertyBool)?.Value).GetValueOrDefault();
        }

        public void ProcessStpOnboardingResult(bool isOnboardingSuccessful)
        {
            // Once the company is registered, further onboarding results are ignored.
            if (IsStpEnabled) return;

            Context.ProcessStpOnboardingResult(isOnboardingSuccessful);
        }

        /// <summary>
        /// Unregistered companies get the readiness check result; registered companies get the
        /// resend result, which is false only when no token could be obtained.
        /// </summary>
        public bool CanLaunchPayrollReportingPortal()
        {
            if (!IsStpEnabled)
            {
                return IsReadyForOnboarding();
            }

            return ResendPayEvents();
        }

        public bool ResendPayEvents()
        {
            var idamToken = GetAuthToken();
            // Without a usable token nothing is sent and the launch is refused.
            if (string.IsNullOrWhiteSpace(idamToken))
            {
                return false;
            }

            try
            {
                // The wait animation is disposed when the using block ends, including when
                // SendAllPayEvents throws.
                using (Context.Presenter.CreateWaitAnimation(""))
                {
                    Context.SendAllPayEvents(idamToken);
                }
            }
            catch (HuxleySingleTouchPayrollServiceException)
            {
                // Don't do anything when the Service fails
            }

            // Reached both after a successful send and after a swallowed service failure, so true
            // here only means a token was available.
            return true;
        }

        public bool IsReadyForOnboarding()
        {
            // If the readiness check view is already open, it is brought forward instead of
            // running a second check, and the launch is refused.
            if (Context.Presenter.HasFormsOpen(UIViewType.SingleTouchPayrollReadinessCheckView))
            {
                Context.Presenter.ReactivateFirstFormOfType(UIViewType.SingleTouchPayrollReadinessCheckView);
                return false;
            }

            IEnumerable<IValidationResult> results;
            try
            {
                using (Context.Presenter.CreateWaitAnimation(""))
                {
                    // Each returned result is treated as a readiness problem; an empty sequence
                    // means the payroll data passed.
                    results = Context.DoReadinessCheck();   
                }
            }
            catch (HuxleySingleTouchPayrollReadinessCheckServiceException)
            {
                // A failure of the check service itself shows a data check error and blocks the
                // launch.
                _messageBoxAlert.Show(
                        MessageBoxAlertType.Error,
                        Languages.SingleTouchPayroll_DataCheck_Error_Message,
                        Languages.SingleTouchPayroll_DataCheck_Error_Title,
                        MessageBoxAlertButtons.Cancel,
                        null,
                        Languages.ButtonTextGotIt,
                        null);
                
                return false;
            }

            if (!results.Any()) // If there are no errors
            {
                return true;
            }

            // Errors were found, so the user is offered the chance to review them.
            var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.SingleTouchPayroll_NotReadyForOnboarding_Message, Languages.SingleTouchPayroll_NotReadyForOnboarding_Title, MessageBoxAlertButtons.YesNo, "Check Payroll Details", "", "Close");

            // Only an OK result opens the readiness check view; any other answer just closes the
            // dialog.
            if (dialogResult == DialogResult.OK)
            {
                // The readiness check controller expects exactly two parameters: slot 0 for a
                // filter (null here, so no filter) and slot 1 for the results already gathered.
                EntityInfo entityInfo = new EntityInfo(null, null, EditMode.Add, new object[] { null, results });
                Context.Presenter.ShowUIView(UIViewType.SingleTouchPayrollReadinessCheckView, entityInfo);
            }

            // Whether or not the view was opened, a check with errors never permits the launch.
            return false;
        }
    }
}
