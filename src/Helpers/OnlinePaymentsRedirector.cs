/*
 * Builds redirect URLs into the online payments site and opens them in the browser through
 * IBrowserUtility. Each URL starts from the PaymentsUrl app setting joined directly to "redirect"
 * and carries a target, the data file Guid, the serial number, source=ARL, a medium, an isTrial
 * flag and the region. The medium comes from SetTrackingSource, so that call must come before a
 * redirect or the medium is empty. Settings and ID-verification links may add a UTC grace-period
 * end date, and settings and tap-to-pay links may add the ABN with its whitespace removed and an
 * isMerchant flag.
 */
using System;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OnlinePaymentsRedirector : IOnlinePaymentsRedirector
    {
        public const string OIP_Settings = "oip-settings";
        public const string VERIFIY_OWNERS_DASHBOARD = "verify-owners-dashboard";
        public const string TAPTOPAY_ONBOARDING = "oip-onboarding";

        private readonly IBrowserUtility _browserUtility;
        /// <summary>
        /// Mutable and shared by every later redirect from this instance until SetTrackingSource is
        /// called again.
        /// </summary>
        private string _source;
        private readonly string _region;


        public OnlinePaymentsRedirector(IBrowserUtility browserUtility, string region)
        {
            _browserUtility = browserUtility;
            _region = region;
        }

        /// <summary>
        /// Returns this so the source can be set and a redirect called in one chained expression.
        /// </summary>
        public IOnlinePaymentsRedirector SetTrackingSource(string source)
        {
            _source = source;
            return this;
        }

        public void RedirectOnly(string serialNumber, Guid? dataFileGuid, string abn, bool isActivated, bool isOnlinePaymentsRegistered, DateTime? gracePeriodEndDate = null)
        {
            Redirect(serialNumber, dataFileGuid, abn, isActivated, isOnlinePaymentsRegistered, gracePeriodEndDate);
        }

        public void RedirectToIdVerification(string serialNumber, Guid? dataFileGuid, bool isActivated, DateTime? gracePeriodEndDate = null)
        {
            var baseUrl = ConfigurationManager.AppSettings["PaymentsUrl"];
            // A null Guid interpolates as empty text, giving "cdf=" with no value.
            var sb = new StringBuilder($"{baseUrl}redirect?target={VERIFIY_OWNERS_DASHBOARD}&cdf={dataFileGuid}&sn={serialNumber}");
            // isTrial is the inverse of isActivated: an activated file sends isTrial=false.
            sb.Append("&source=ARL&medium=" + _source + "&isTrial=" + (isActivated ? "false" : "true") + "&region=" + _region);
            if (gracePeriodEndDate.HasValue)
            {
                // The date is converted to UTC and written with a literal Z suffix.
                sb.Append($"&gracePeriodEndDate={gracePeriodEndDate.Value.ToUniversalTime():yyyy-MM-ddTHH:mm:ssZ}");
            }

            _browserUtility.LaunchWebBrowser(sb.ToString());
        }

        private void Redirect(string serialNumber, Guid? dataFileGuid, string abn, bool isActivated, bool isOnlinePaymentsRegistered, DateTime? gracePeriodEndDate = null)
        {
            var baseUrl = ConfigurationManager.AppSettings["PaymentsUrl"];

            var sb = new StringBuilder($"{baseUrl}redirect?target={OIP_Settings}&cdf={dataFileGuid}&sn={serialNumber}");
            // The ABN is added only when it has non-whitespace content; inner spaces are stripped,
            // so "12 345 678" is sent as "12345678".
            if (abn != null && !string.IsNullOrEmpty(abn.Trim()))    
            {
                sb.Append("&abn=" + Regex.Replace(abn, @"\s+", ""));
            }

            // isMerchant reports whether the file is already registered for online payments.
            sb.Append("&source=ARL&medium=" + _source + "&isMerchant=" + (isOnlinePaymentsRegistered ? "true" : "false") + "&isTrial=" + (isActivated ? "false" : "true") + "&region=" + _region);
            if (gracePeriodEndDate.HasValue)
            {
                sb.Append($"&gracePeriodEndDate={gracePeriodEndDate.Value.ToUniversalTime():yyyy-MM-ddTHH:mm:ssZ}");
            }

            _browserUtility.LaunchWebBrowser(sb.ToString());
        }

        public void RedirectToTapToPayOnboarding(Guid? dataFileGuid, string serialNumber, string abn, bool isActivated, bool isOnlinePaymentsRegistered)
        {
            var baseUrl = ConfigurationManager.AppSettings["PaymentsUrl"];
            var sb = new StringBuilder($"{baseUrl}redirect?target={TAPTOPAY_ONBOARDING}&cdf={dataFileGuid}&sn={serialNumber}");
            // Same test as the settings redirect, written as IsNullOrWhiteSpace.
            if (!string.IsNullOrWhiteSpace(abn))
            {
                sb.Append("&abn=" + Regex.Replace(abn, @"\s+", ""));
            }

            // Same parameters as the settings redirect in a different order, and no grace-period
            // date is ever added.
            sb.Append("&source=ARL&isTrial=" + (isActivated ? "false" : "true") + "&medium=" + _source + "&isMerchant=" + (isOnlinePaymentsRegistered ? "true" : "false") + "&region=" + _region);
            _browserUtility.LaunchWebBrowser(sb.ToString());
        }
    }
}
