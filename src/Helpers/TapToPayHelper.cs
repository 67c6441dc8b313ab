using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class TapToPayHelper : ITapToPayHelper
    {
        private readonly IUIContext _context;
        private IOnlinePaymentsRedirector _onlinePaymentsRedirector;
        private const string TapToPayHelpLink = "https://www.vendor.example/au/support/tap-to-pay/use-tap-to-pay?productview=Browser#set-up-tap-to-pay";

        public TapToPayHelper(IUIContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The result is not cached: unless a test redirector is set, a new redirector is created
        /// on every access.
        /// </summary>
        private IOnlinePaymentsRedirector OnlinePaymentsRedirector => _onlinePaymentsRedirector ??
            new OnlinePaymentsRedirector(new BrowserUtility(), _context.ComplianceRegion.ToString());

        /// <summary>
        /// We show the messaging when it's turned on solely based on registration / application status
        /// </summary>
        /// <returns>Returns true for messaging to be shown based on registration status and feature toggle turned on</returns>
        public bool ShouldShowTapToPayOnboardingNotification()
        {
            // The notification is shown only when the company is already registered for online
            // payments, has no tap-to-pay application yet, and has the feature flag on.
            return _context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered &&
                   _context.OnlineRegistration.T2pApplicationStatus == T2pApplicationStatusType.None &&
                   _context.FeatureIsEnabledForCompany(Features.FeatureTapToPayOnAndroid);
        }

        public string GetTapToPayHelpLink()
        {
            return TapToPayHelpLink;
        }

        public void RedirectToTapToPayOnboarding(string trackingSource)
        {
            var dataFileGuid = _context.CompanyLicence.DataFileGuid;
            var serialNumber = _context.CompanyLicence.SerialNumber;
            var abn = _context.Company.ABN;
            var isLicenceActivated = _context.CompanyLicence.IsActivated;

            //In Context UI is registered means its in the process of getting registered
            var registrationStatus = _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
            // "Registration in progress" is treated as registered for onboarding, so a pending
            // registration is not sent back through registration.
            bool isRegistered = registrationStatus == OnlinePaymentsRegistrationStatus.Registered || registrationStatus == OnlinePaymentsRegistrationStatus.RegistrationInProgress;

            OnlinePaymentsRedirector.SetTrackingSource(trackingSource)
                .RedirectToTapToPayOnboarding(dataFileGuid, serialNumber, abn, isLicenceActivated, isRegistered);
        }

        /// <summary>
        /// Setting the online payments redirector for UT as there is no multipay sdk context in unit tests
        /// </summary>
        public void SetOnlinePaymentsRedirectorForUnitTesting(IOnlinePaymentsRedirector redirector)
        {
            // Once set, this instance is used in place of the one built from context.
            _onlinePaymentsRedirector = redirector;
        }
    }
}
