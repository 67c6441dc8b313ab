/*
 * Provides static entry points for employee self-onboarding: showing the invite dialog and routing
 * its outcome to an employee card, querying and changing invite state through the self-onboarding
 * container service, reading and saving company onboarding settings, and forwarding telemetry
 * events. InitializeFlareUtility stores the presenter, context, authenticator, tracker and service
 * in static fields that every other member reads, so it has to run before them. Most service calls
 * first get a token for the current username and give up with a default, null or false result when
 * the token is null or empty. The retrieve, check and cancel methods also require FlareEnabled,
 * while the send and review methods do not.
 */
#region Using Directives

using System;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.FlareOnboarding;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding;

#endregion Using Directives

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// Holds its state in static fields, so every caller in the process shares a single context and
    /// service, and a later InitializeFlareUtility call replaces them for all callers.
    /// </summary>
    public static class FlareHelper
    {
        private static IUIViewPresenter _viewPresenter;
        private static IUIContext _context;
        /// <summary>
        /// Starts false and is only set by InitializeFlareUtility when the context has a company
        /// licence.
        /// </summary>
        private static bool _hasPayroll;
        /// <summary>
        /// Created once during initialisation and reused by the invite, PDF and onboarded-check
        /// methods; the settings, benefits and partner methods create their own instance on each
        /// call instead.
        /// </summary>
        private static IEmployeeSelfOnboardingContainerService _employeeSelfOnboardingContainerService;
        private static IIdamAuthenticator _idamAuthenticator;
        private static IFlareTelemetryTracker _flareTracker;

        /// <summary>
        /// Must be called before any other member, because FlareEnabled and the service methods
        /// dereference _context and _idamAuthenticator without null checks.
        /// </summary>
        public static void InitializeFlareUtility(IUIViewPresenter viewPresenter,
            IUIContext context,
            IIdamAuthenticator idamAuthenticator,
            IFlareTelemetryTracker flareTracker = null)
        {
            // When the context or its licence is null, _hasPayroll keeps whatever an earlier call
            // set, which is false on first use; a null product profile gives false.
            if (context?.CompanyLicence != null)
                _hasPayroll = context.ProductProfile?.HasPayroll ?? false;
            _context = context;
            _viewPresenter = viewPresenter;
            _idamAuthenticator = idamAuthenticator;
            _flareTracker = flareTracker;
            // Stays null when the context is null.
            _employeeSelfOnboardingContainerService =
                context?.CreateService<IEmployeeSelfOnboardingContainerService>();
        }


        /// <summary>
        /// True only for an online file whose product profile has payroll; for example, a local
        /// file with payroll gives false, so every method gated on this returns its default result.
        /// </summary>
        public static bool FlareEnabled
        {
            get { return _context.IsOnlineFile && _hasPayroll; }
        }

        /// <summary>
        /// Uses the tracker passed to InitializeFlareUtility if there was one; otherwise builds one
        /// from _context on first access and caches it for later calls.
        /// </summary>
        public static IFlareTelemetryTracker FlareTracker => _flareTracker ?? (_flareTracker = new FlareTelemetryTracker(
                                                                  _context));

        #region MethodExtentions
        /// <summary>
        /// Supplies a default post-action that opens the employee onboarding view with the chosen
        /// entity info and passes through the optional refresh callback.
        /// </summary>
        public static void InterceptAndShowEmployeeOnboarding(
            BeginNotificationRefreshMethod refreshMethod = null)
        {
            InterceptAndShowEmployeeOnboarding(entInfo =>
            {
                _viewPresenter.ShowUIView(UIViewType.EmployeeFlareOnboarding, entInfo, refreshMethod);
            });
        }

        /// <summary>
        /// Shows the invite-employee dialog modally and acts on how it was closed; if the dialog
        /// returns something other than UIInviteEmployeeResult, the reason falls back to None and
        /// nothing further happens. postAction is invoked at most once and only for the two handled
        /// reasons.
        /// </summary>
        public static void InterceptAndShowEmployeeOnboarding(Action<EntityInfo> postAction)
        {
            var inviteEmployeeViewResult =
                _viewPresenter.ShowUIViewDialog(UIViewType.UIInviteEmployeeResult,
                    new EntityInfo(null, 0, null)) as UIInviteEmployeeResult;

            var reason = inviteEmployeeViewResult?.Reason ?? FlareActionOnOnboardingWindowClosed.None;

            if (reason != FlareActionOnOnboardingWindowClosed.None)
            {
                var employeeInfo = inviteEmployeeViewResult?.Employee;

                // Opens a new employee card in insert mode with id 0, passing the dialog's
                // employee info as a card argument so the card can be pre-filled; this runs even
                // when that info is null.
                if (reason == FlareActionOnOnboardingWindowClosed.ShowLegacyTimesheetPage)
                {
                    object[] args = {CardType.Employee, employeeInfo};
                    var entInfo = new EntityInfo(
                        typeof(UICard),
                        0,
                        EditMode.Insert,
                        args
                    );
                    postAction.Invoke(entInfo);
                }
                else if (reason == FlareActionOnOnboardingWindowClosed.ShowNewProductPage)
                {
                    if (employeeInfo != null)
                    {
                        if (employeeInfo.EmployeeId != null && employeeInfo.EmployeeId != 0)
                        {
                            object[] args = {CardType.Employee, CardDetailType.None};
                            var entInfo = new EntityInfo(
                                typeof(UICard),
                                employeeInfo.EmployeeId,
                                EditMode.Edit,
                                args
                            );
                            postAction.Invoke(entInfo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts from a not-successful result with no flow type or status, and returns it
        /// unchanged when Flare is off, when the employee is being inserted (so has no invite yet)
        /// or when no token is available.
        /// </summary>
        public static IOnboardingInviteStatusContainerResult RetrieveFlareOnboardingInviteStatus(
            int employeeId, EditMode editMode = default(EditMode))
        {
            var data = new OnboardingInviteStatusContainerResult
            {
                InviteStatusType = FlareOnboardingInvitationFlowType.None,
                InviteStatus = FlareOnboardingInviteStatus.None,
                Success = false
            };

            if (!FlareEnabled || editMode == EditMode.Insert)
                return data;

            // Each call fetches a fresh token for the signed-in username; the same token and the
            // user id, converted to a string or null, travel in every request this class builds.
            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return data;

            return
                _employeeSelfOnboardingContainerService.RetrieveOnboardingInviteStatus(
                    new EmployeeSelfOnboardedContainer
                        {EmployeeId = employeeId, UserToken = token, UserId = _context.CloudContext.MyUserId?.ToString()});
        }

        /// <summary>
        /// Unlike RetrieveFlareOnboardingInviteStatus, this reports a disabled feature or a missing
        /// token as null instead of as an empty result, so callers must check for null.
        /// </summary>
        public static IOnboardingEmployeeInviteContainerResult RetrieveFlareOnboardingInvite(int employeeId)
        {
            if (!FlareEnabled)
                return null;

            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return null;

            return
                _employeeSelfOnboardingContainerService.RetrieveOnboardingInvite(
                    new EmployeeSelfOnboardedContainer
                        {EmployeeId = employeeId, UserToken = token, UserId = _context.CloudContext.MyUserId?.ToString()});
        }

        /// <summary>
        /// Returns false without contacting the service when Flare is off or no token is available;
        /// otherwise the service result's Success flag decides.
        /// </summary>
        public static bool CancelFlareOnboardingInvite(string profileId, int instanceId)
        {
            if (!FlareEnabled)
                return false;

            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return false;

            var invite =
                _employeeSelfOnboardingContainerService.CancelInvite(
                    new EmployeeSelfOnboardedInviteContainer
                    {
                        UserToken = token,
                        UserId = _context.CloudContext.MyUserId?.ToString(),
                        ProfileId = profileId,
                        InstanceId = instanceId
                    });
            return invite.Success;
        }

        /// <summary>
        /// Skips the FlareEnabled check and writes the token, user id and username (as the sender
        /// email) into the caller's container object before sending it; returns null when there is
        /// no token.
        /// </summary>
        public static IEmployeeFlareOnboardingContainerResult SendFlareOnboardingInvite(
            IEmployeeSelfOnboardingContainer container)
        {
            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return null;

            container.UserToken = token;
            container.UserId = _context.CloudContext.MyUserId?.ToString();
            container.UserEmail = _context.CloudContext.MyUsername;

            return _employeeSelfOnboardingContainerService.SendInvitationV2(container);
        }

        /// <summary>
        /// Fills the caller's container in the same way as SendFlareOnboardingInvite, then picks
        /// the service method by a feature flag.
        /// </summary>
        public static IEmployeeFlareOnboardingContainerResult ReviewAndSendInvitation(
            IEmployeeDetailReviewAndSendInvitationContainer container)
        {
            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return null;

            container.UserToken = token;
            container.UserId = _context.CloudContext.MyUserId?.ToString();
            container.UserEmail = _context.CloudContext.MyUsername;

            // With the updated transactional email feature on, the V2 review-and-send call is
            // used; otherwise the original call.
            if (_context.FeatureIsEnabled(Features.VALNEVIKUpdatedTransactionalEmail, false))
            {
                return _employeeSelfOnboardingContainerService.ReviewAndSendInvitationV2(container);
            }
            
            return _employeeSelfOnboardingContainerService.ReviewAndSendInvitation(container);
        }

        /// <summary>
        /// Returns null both when there is no token and when any exception is thrown, since the
        /// catch swallows everything; callers cannot tell a failure from an empty status.
        /// </summary>
        public static IOnboardingBenefitsStatusResult RetrieveBenefitsStatusResult()
        {
            try
            {
                var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
                if (!string.IsNullOrEmpty(token))
                {
                    var container = _context.CreateService<IEmployeeSelfOnboardingContainerService>();
                    var result = container.RetrieveBenefitsSignedUpStatus(
                        new EmployeeBenefitContainer
                        {
                            UserToken = token,
                            UserId = _context.CloudContext.MyUserId?.ToString()
                        });

                    return result;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Any failure or missing token returns a default that treats the company as opted in to
        /// the Fair Work Information Statement and to invite-only onboarding, rather than null.
        /// </summary>
        public static IFairWorkInformationStatementSettingResult RetrieveFairWorkInformationStatementSettingResult()
        {
            try
            {
                var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
                if (!string.IsNullOrEmpty(token))
                {
                    var container = _context.CreateService<IEmployeeSelfOnboardingContainerService>();
                    var result = container.RetrieveFairWorkInformationStatementSetting(
                        new FairWorkInfoStatementSettingContainer
                        {
                            UserToken = token,
                            UserId = _context.CloudContext.MyUserId?.ToString()
                        });

                    return result;
                }
            }
            catch
            {
            }

            // This default means a service outage makes both settings appear enabled to callers.
            return new FairWorkInformationStatementSettingResult {IsFwisOptedIn = true, IsInviteOnlyOnboardingEnabled = true};
        }

        /// <summary>
        /// Sends the Fair Work settings container only to carry the token and user id; any
        /// exception or missing token yields false, so the user is treated as not a partner.
        /// </summary>
        public static bool IsPartner()
        {
            try
            {
                var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
                if (!string.IsNullOrEmpty(token))
                {
                    var container = _context.CreateService<IEmployeeSelfOnboardingContainerService>();
                    var result = container.CheckPartner(
                        new FairWorkInfoStatementSettingContainer
                        {
                            UserToken = token,
                            UserId = _context.CloudContext.MyUserId?.ToString()
                        });

                    return result.IsPartner;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Saves both settings in one request; without a token nothing is sent, and any exception
        /// is swallowed, so the caller gets no signal that the save failed.
        /// </summary>
        public static void SaveFairWorkInformationStatementSetting(bool isFairWorkInformationStatementSettingEnabled,
            bool isInviteOnlyOnboardingEnabled)
        {
            try
            {
                var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
                if (!string.IsNullOrEmpty(token))
                {
                    var container = _context.CreateService<IEmployeeSelfOnboardingContainerService>();
                    container.SaveFairWorkInformationStatementSetting(
                        new FairWorkInfoStatementSettingContainer
                        {
                            IsFwisOptedIn = isFairWorkInformationStatementSettingEnabled,
                            UserToken = token,
                            UserId = _context.CloudContext.MyUserId?.ToString(),
                            IsInviteOnlyOnboardingEnabled = isInviteOnlyOnboardingEnabled
                        });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the previous and new super fund values through the payroll settings service; like
        /// the settings save, a missing token or any exception ends silently.
        /// </summary>
        public static void NotifySuperFundUpdate(int? existingPayrollSettings, int? updatedPayrollSettings)
        {
            try
            {
                var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
                if (!string.IsNullOrEmpty(token))
                {
                    var container = _context.CreateService<IPayrollSettingsContainerService>();
                    container.NotifySuperFundUpdate(
                        new PayrollSettingsContainer
                        {
                            ExistingSuperFund = existingPayrollSettings,
                            UpdatedSuperFund = updatedPayrollSettings,
                            UserToken = token,
                            UserId = _context.CloudContext.MyUserId?.ToString()
                        });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A new employee has nothing stored yet, so null is returned before any token lookup; this
        /// method, like the snapshot one, does not check FlareEnabled.
        /// </summary>
        public static IEmployeeSelfOnboardingSuperFormPdfContainerResult RetrieveEmployeeSuperFormPdf(bool isNew,
            int employeeId)
        {
            if (isNew)
            {
                return null;
            }

            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return null;

            return
                _employeeSelfOnboardingContainerService.RetrieveEmployeeSuperFormPdf(
                    new EmployeeSelfOnboardedContainer
                        {EmployeeId = employeeId, UserToken = token, UserId = _context.CloudContext.MyUserId?.ToString()});
        }

        /// <summary>
        /// Same gating as RetrieveEmployeeSuperFormPdf: null for a new employee or a missing token,
        /// otherwise the service's snapshot PDF result.
        /// </summary>
        public static IEmployeeSelfOnboardingSnapshotPdfContainerResult RetrieveEmployeeSnapshotPdf(bool isNew,
            int employeeId)
        {
            if (isNew)
                return null;

            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return null;

            var container =
                _employeeSelfOnboardingContainerService.RetrieveEmployeeSnapshotPdf(new EmployeeSelfOnboardedContainer
                    {EmployeeId = employeeId, UserToken = token, UserId = _context.CloudContext.MyUserId?.ToString()});

            return container;
        }

        /// <summary>
        /// Reports not onboarded and no snapshot when Flare is off, the employee is new or no token
        /// is available; only otherwise is the service asked.
        /// </summary>
        public static IEmployeeSelfOnboardingCheckOnboardedContainerResult CheckOnboardedWithFlare(bool isNew,
            int employeeId)
        {
            var result = new EmployeeSelfOnboardingCheckOnboardedContainerResult
            {
                FlareOnboarded = false, SnapshotCreated = false
            };

            if (!FlareEnabled || isNew)
                return result;

            var token = _idamAuthenticator.GetTokenInfo(_context.CloudContext.MyUsername);
            if (string.IsNullOrEmpty(token))
                return result;

            return
                _employeeSelfOnboardingContainerService.CheckOnboarded(new EmployeeSelfOnboardedContainer
                    {EmployeeId = employeeId, UserToken = token, UserId = _context.CloudContext.MyUserId?.ToString()});
        }

        /// <summary>
        /// Extension method: only registered-link, unregistered-link and
        /// expired-with-multiple-links invites can be cancelled; every other status, including
        /// None, gives false.
        /// </summary>
        public static bool IsInviteStatusCancellable(this FlareOnboardingInviteStatus status)
        {
            return status == FlareOnboardingInviteStatus.InviteLinkRegistered
                   || status == FlareOnboardingInviteStatus.InviteLinkNotRegistered
                   || status == FlareOnboardingInviteStatus.InviteExpiredWithMultipleLink;
        }

        /// <summary>
        /// Extension method: any status except None is shown to the user.
        /// </summary>
        public static bool IsInviteStatusVisible(this FlareOnboardingInviteStatus status)
        {
            return status != FlareOnboardingInviteStatus.None;
        }
        #endregion MethodExtentions

        /// <summary>
        /// This and the following Track methods pass their arguments straight to FlareTracker,
        /// which creates a tracker on first use if none was supplied at initialisation.
        /// </summary>
        public static void TrackOpenSelfOnboardingForm(string currentScreen)
        {
            FlareTracker.TrackOpenFlareEmployeeSelfOnboardingForm(currentScreen);
        }

        public static void TrackClickEmployeeBenefitsButton()
        {
            FlareTracker.TrackClickEmployeeBenefitsButton();
        }

        public static void TrackCancelFromEmployeeBenefitsDuplicateEmailDialog()
        {
            FlareTracker.TrackCancelFromEmployeeBenefitsDuplicateEmailDialog();
        }

        public static void TrackContinueFromEmployeeBenefitsDuplicateEmailDialog()
        {
            FlareTracker.TrackContinueFromEmployeeBenefitsDuplicateEmailDialog();
        }

        public static void TrackSubmitEmployeeSelfOnboardingInvitation(string currentScreen,
            int? employeeId, bool? isBenefitEnabled)
        {
            FlareTracker.TrackSubmitFlareEmployeeSelfOnboardingForm(currentScreen, employeeId, isBenefitEnabled);
        }

        public static void TrackOpenPendingInvites(string currentScreen)
        {
            FlareTracker.TrackOpenFlarePendingInvitesLinkInBrowser(currentScreen);
        }

        public static void TrackOpenEmployeeReviewCompleteModal(int? employeeId,
            string featureReference, string currentScreen)
        {
            FlareTracker.TrackOpenEmployeeReviewCompleteModal(employeeId, featureReference, currentScreen);
        }

        public static void TrackErcSendInvitation(int? employeeId,
             string currentScreen, bool? isBenefitEnabled)
        {
            FlareTracker.TrackErcSendInvitation(employeeId, currentScreen, isBenefitEnabled);
        }
        public static void TrackErcSendSuccessful(int? employeeId,
            string currentScreen, bool? isBenefitEnabled)
        {
            FlareTracker.TrackErcSendSuccessful(employeeId, currentScreen, isBenefitEnabled);
        }

        public static void TrackErcSendFailed(int? employeeId,
            string currentScreen, bool? isBenefitEnabled)
        {
            FlareTracker.TrackErcSendFailed(employeeId, currentScreen, isBenefitEnabled);
        }

        /// <summary>
        /// Records the form closing through the tracker's employee-review-complete-modal close
        /// event; isBenefitEnabled is null unless the caller passes it.
        /// </summary>
        public static void TrackCloseFlareErcForm(
            int? employeeId, string featureReference, string currentScreen, bool? isBenefitEnabled = null)
        {
            FlareTracker.TrackCloseEmployeeReviewCompleteModal(employeeId, featureReference, currentScreen, isBenefitEnabled);
        }

        public static void TrackInformSetDefaultSuperFundModal(int? employeeId,
             string featureReference, string currentScreen)
        {
            FlareTracker.TrackInformSetDefaultSuperFundModal(employeeId, featureReference, currentScreen);
        }
    }
}
