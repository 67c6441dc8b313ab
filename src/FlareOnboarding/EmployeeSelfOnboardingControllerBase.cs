/*
 * Holds shared state and behaviour for employee self-onboarding forms bound to an
 * EmployeeSelfOnboardingDetails record. It builds an invitation container from DataRecord, sends
 * it through FlareHelper, and reports success or failure in message boxes; after a successful send
 * it may also show a default-super-fund reminder dialog. Benefit sign-up status and payroll
 * settings are fetched lazily and cached in fields. It also supplies option lists and default
 * values for employment basis and category, and subclasses change the container contents and
 * success text by overriding BuildOnboardingContainer and the two message getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Utilities.Extensions;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    public class EmployeeSelfOnboardingControllerBase: BaseControllerBusinessObject<EmployeeSelfOnboardingDetails, UIEmployeeSelfOnboardingDetails>
    {
        /// <summary>
        /// Log text shared with subclasses for any failed onboarding service call.
        /// </summary>
        protected const string LOG_ERROR_MESSAGE_CALL_SERVICE = "Call EmployeeSelfOnboarding service failed.";

        public TaskScheduler UiScheduler { get; set; }

        private IMessageBoxAlert _messager;
        private ILogger _logger;
        private EmployeeSelfOnboardingDetails _employeeSelfOnboardingDetailsBusinessObject;
        private bool? _hasNotSignedUpBenefits;
        private IPayrollSettings _payrollSettings;

        /// <summary>
        /// Logger and message box are created on first use when none was supplied.
        /// </summary>
        protected ILogger Logger => _logger ?? (_logger = LogManager.GetCurrentClassLogger()); 
        protected IMessageBoxAlert Messager => _messager ?? (_messager = new MessageBoxAlert());

        public EmployeeSelfOnboardingControllerBase() : this(new MessageBoxAlert())
        {
        }

        public EmployeeSelfOnboardingControllerBase(IMessageBoxAlert messageBoxAlert)
        {
            _messager = messageBoxAlert;
        }

        public override EmployeeSelfOnboardingDetails GetNewItem()
        {
            // Both GetNewItem and GetDataObject return a fresh empty record and keep it in the
            // field, replacing any earlier one.
            _employeeSelfOnboardingDetailsBusinessObject = new EmployeeSelfOnboardingDetails();
            return _employeeSelfOnboardingDetailsBusinessObject;
        }

        public override EmployeeSelfOnboardingDetails GetDataObject()
        {
            _employeeSelfOnboardingDetailsBusinessObject = new EmployeeSelfOnboardingDetails();
            return _employeeSelfOnboardingDetailsBusinessObject;
        }

        public bool HasNotSignedUpBenefits
        {
            get
            {
                // The first result is cached, including false for a null status, so the helper is
                // called at most once per controller.
                if (_hasNotSignedUpBenefits.HasValue)
                {
                    return _hasNotSignedUpBenefits.Value;
                }

                var benefitsStatusResult = FlareHelper.RetrieveBenefitsStatusResult();
                if (benefitsStatusResult == null)
                {
                    _hasNotSignedUpBenefits = false;
                    return _hasNotSignedUpBenefits.Value;
                }

                // True only for a successful status of None or Pending; a failed call reporting
                // None gives false.
                _hasNotSignedUpBenefits =
                    benefitsStatusResult.Success &&
                    (benefitsStatusResult.BenefitStatus == FlareOnboardingBenefitsStatus.None ||
                     benefitsStatusResult.BenefitStatus == FlareOnboardingBenefitsStatus.Pending);

                return _hasNotSignedUpBenefits.Value;
            }
        }

        ///<summary>
        /// Returns a <see cref="ValidationState"/> indicating the relative success or failure.
        ///</summary>
        public ValidationState Validate()
        {
            // Validates the current record against every public property name of the details type.
            var properties = typeof(EmployeeSelfOnboardingDetails).GetProperties().Select(x => x.Name);

            return Validate(GetDataRecord(), properties);
        }

        public bool BusinessHasDefaultSuperFund()
        {
            // False when the settings are null or carry no default fund id.
            return PayrollSettings?.DefaultSuperannuationFundId != null;
        }

        public IPayrollSettings PayrollSettings
        {
            get
            {
                if (_payrollSettings == null)
                {
                    // Fetched on first read and cached; a null result is not cached, so a later
                    // read fetches again.
                    var payrollSettingsService = Context.CreateService<IPayrollSettingsService>(false);
                    _payrollSettings = payrollSettingsService.GetPayrollSettings();
                }
                return _payrollSettings;
            }
        }

        public virtual void BuildOnboardingContainer<T>(T container) where T : IEmployeeSelfOnboardingContainer
        {
            container.EmailAddress = DataRecord.EmailAddress;
            container.FamilyName = DataRecord.FamilyName;
            container.FirstName = DataRecord.FirstName;
            container.MobilePhone = DataRecord.MobilePhone;
            // Employment basis is sent as the enum's name text, for example "Casual".
            container.EmploymentBasis = DataRecord.EmploymentBasis.ToString();
            // Benefits are requested only when all three hold: not yet signed up, one of the two
            // invitation flags set, and the benefit option chosen on the record.
            container.IsBenefitEnabled = HasNotSignedUpBenefits
                && (DataRecord.ForceSendingInvitationEnabled || DataRecord.InvitationEmployeeEnabled)
                && DataRecord.IsBenefitEnabled;
            // The base always sends an employee-initiated journey with the default category.
            container.Type = FlareOnboardingJourneyType.EmployeeInitiated;
            container.Category = FlareOnboardingJourneyCategory.Default;
            container.EmploymentCategory = DataRecord.EmploymentCategory;
        }

        public (bool success, int? employeeId) SendInvitation()
        {
            // Shows a wait cursor while the request runs; the previous cursor is put back at the
            // end of the normal path.
            var previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            bool success = false;
            int? employeeId = null;

            try
            {
                var container = ARLiveDynamicType<IEmployeeSelfOnboardingContainer>.NewInstance();
                BuildOnboardingContainer(container);

                var result = FlareHelper.SendFlareOnboardingInvite(container);
                if (result == null)
                {
                    // A null result returns (false, null) without showing any message.
                    return (false, null);
                }

                success = result.Success;
                employeeId = result.EmployeeId;
                if (success)
                {
                    // The reminder check runs before the result message, so its dialog can appear
                    // before the success box.
                    CheckAndShowInformSetDefaultSuperFund(employeeId);
                }

                ProcessErrorAndPopupMessage(result);
            }
            catch (HuxleyValidationException hex)
            {
                try
                {
                    // A validation exception with no results returns (false, employeeId) without
                    // showing a message.
                    if (!hex.ValidationResults.Any())
                    {
                        return (false, employeeId);
                    }

                    // The validation text is localised for the current product profile and shown
                    // as a warning.
                    MessageBoxAlert.Show(
                        MessageBoxAlertType.Warning, 
                        hex.GetLocalisedValidationResultText(ProductProfile));
                }
                catch (Exception e)
                {
                    Logger.ErrorException(LOG_ERROR_MESSAGE_CALL_SERVICE, e);
                }
            }
            catch (Exception e)
            {
                // Other exceptions are logged and a generic warning is shown; success stays as it
                // was before the failure.
                Logger.ErrorException(LOG_ERROR_MESSAGE_CALL_SERVICE, e);
                Messager.Show(
                    MessageBoxAlertType.Warning,
                    Languages.Employee_Self_onboarding_V2_MessageBox_Body_Failed,
                    Languages.Employee_Self_onboarding_MessageBox_Caption_Failed);
            }

            Cursor.Current = previousCursor;
            return (success, employeeId);
        }

        private void CheckAndShowInformSetDefaultSuperFund(int? employeeId)
        {
            // The reminder applies when the business has no default fund or its default fund id
            // equals 1, unless the user suppressed it for this data file; a default fund id of 7
            // gives no reminder. The suppression key is the data file GUID text, which is null
            // when there is no licence.
            var isNotifyInformDefaultSuperFund = (!BusinessHasDefaultSuperFund()
                || (BusinessHasDefaultSuperFund() && PayrollSettings?.DefaultSuperannuationFundId == 1))
                && !FlareOnboardUserSettingsStorageHelper.IsNoDefaultSuperFundInviteReminderSuppressed(Context.CompanyLicence?.DataFileGuid.ToString());

            if (isNotifyInformDefaultSuperFund == true)
            {
                // The modal view is tracked before it opens, and the employee id is passed to the
                // dialog as the only entity parameter.
                FlareHelper.TrackInformSetDefaultSuperFundModal(employeeId, "ViewFlareInformSetDefaultSuperFund", "InformSetDefaultSuperFund");
                var featureCode = new EntityInfo(null, null, new object[] { employeeId });
                Context.Presenter.ShowUIViewDialog(UIViewType.FlareInformSetDefaultSuperFundModal, featureCode);
            }
        }

        public List<KeyValuePair<StpEmploymentBasis, string>> GetEmploymentBasis()
        {
            var employmentBasisList = new List<KeyValuePair<StpEmploymentBasis, string>>();
            var isStpSecondPhase = Context.CreateService<ICardContainerService>(false).GetCompositeObject().ObjectContainer.IsStpPhase2;

            // Five base entries in fixed order, each labelled with localised text for the product
            // profile.
            employmentBasisList.AddRange(new[]
                {
                    new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.Casual, StpEmploymentBasis.Casual.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.FullTime, StpEmploymentBasis.FullTime.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.NoneSelected, StpEmploymentBasis.NoneSelected.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.SeasonalWorker, StpEmploymentBasis.SeasonalWorker.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.JobKeeper, StpEmploymentBasis.JobKeeper.GetLocalisedText(ProductProfile))
                });

            // Labour is added only when the company file reports STP phase 2 as true; null or
            // false leaves the five base entries.
            if (isStpSecondPhase == true)
            {
                employmentBasisList.Add(new KeyValuePair<StpEmploymentBasis, string>(StpEmploymentBasis.Labour, StpEmploymentBasis.Labour.GetLocalisedText(ProductProfile)));
            }

            return employmentBasisList;
        }

        public List<KeyValuePair<EmploymentCategory, string>> GetEmploymentCategory()
        {
            // Offers exactly two categories, standard employee and senior executive, with
            // localised labels.
            return new List<KeyValuePair<EmploymentCategory, string>>() 
            { 
                new KeyValuePair<EmploymentCategory, string>(EmploymentCategory.StandardEmployee, EmploymentCategory.StandardEmployee.GetLocalisedText(ProductProfile)), 
                new KeyValuePair<EmploymentCategory, string>(EmploymentCategory.SeniorExecutive, EmploymentCategory.SeniorExecutive.GetLocalisedText(ProductProfile)) 
            };
        }

        public void InitializeEmploymentBasis()
        {
            // New forms default to Casual, the first entry in the basis list.
            DataRecord.EmploymentBasis = StpEmploymentBasis.Casual;
        }

        public void InitializeEmploymentCategory()
        {
            // New forms default to StandardEmployee, the first entry in the category list.
            DataRecord.EmploymentCategory = EmploymentCategory.StandardEmployee;
        }
        

        /// <summary>
        /// Subclasses override this getter and GetInvitationSuccessMessageBody to supply their own
        /// success text; both are read only on the success path of ProcessErrorAndPopupMessage.
        /// </summary>
        protected virtual string GetInvitationSuccessMessageCaption()
        {
            return Languages.Employee_Self_onboarding_MessageBox_Caption_Success;
        }
        protected virtual string GetInvitationSuccessMessageBody()
        {
            return Languages.Employee_Self_onboarding_MessageBox_Body_Success;
        }

        protected void ProcessErrorAndPopupMessage(IEmployeeFlareOnboardingContainerResult result)
        {
            if (result.Success)
            {
                Messager.Show(
                    MessageBoxAlertType.Information,
                    GetInvitationSuccessMessageBody(),
                    GetInvitationSuccessMessageCaption());
                return;
            }

            var listMessages = result.ErrorDisplayMessages;

            // A null or empty error list shows the generic failure body. Otherwise the parts are
            // joined by new lines: errors "A" and "B" give the prefix, two blank lines, then "- A"
            // and "- B", each on its own line.
            if (listMessages?.Count() > 0)
            {
                var sb = new List<string>()
                {
                    Languages.Employee_Self_onboarding_MessageBox_Body_Failed_Prefix,
                    Environment.NewLine
                };
                sb.AddRange(result.ErrorDisplayMessages.Select(x => $"- {x}"));
                Messager.Show(
                    MessageBoxAlertType.Warning,
                    string.Join(Environment.NewLine, sb),
                    Languages.Employee_Self_onboarding_MessageBox_Caption_Failed);
            }
            else
            {
                Messager.Show(
                    MessageBoxAlertType.Warning,
                    Languages.Employee_Self_onboarding_MessageBox_Body_Failed,
                    Languages.Employee_Self_onboarding_MessageBox_Caption_Failed);
            }
        }
    }
}
