/*
 * Checks whether a cloud company file can be opened, and builds portal links for subscription
 * updates. CheckOnlineCompanyFileExists strips the cloud prefix to get the file's GUID and asks
 * the collaboration service for the logged-on user's availability of that file. It then checks the
 * cloud context's missing and unavailable lists, showing a message and returning false on each
 * problem. LaunchPortalUriToUpdateSubscription picks a country-specific URL template by dialog
 * status, fills in the file's serial number and data file GUID, and opens the result in the
 * browser.
 */
using System;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Decorators;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Services;
using VALNEVIK.Huxley.Utilities.Win32;
using VALNEVIK.Huxley.Utilities.Configuration;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OnlineCompanyFileHelper : IOnlineCompanyFileHelper
    {
        public static bool CheckOnlineCompanyFileExists(string fileName, IUIContext context, IMessageBoxAlert alert, bool throwOnCollabCommunicationError = false)
        {
            if (!CompanyFileConstants.IsCloudFile(fileName))
            {
                return false;
            }

            // Callers must already be logged into the cloud; otherwise NotSupportedException is
            // thrown.
            if (!context.LoggedIntoCloud)
            {
                throw new NotSupportedException(); // this should never happen as this check is done previously
            }
            var cfid = ExtractCompanyFileId(fileName);
            var service = context.CreateCollabService<ICloudFileClientService>();
            ValnevikUser user;
            // With the flag set, service errors propagate to the caller; otherwise the call goes
            // through DecoratorSiteExecutor.
            if (throwOnCollabCommunicationError)
            {
                user = service.GetLoggedOnUser(new[] { cfid });
            }
            else
            {
                user = DecoratorSiteExecutor.ExecuteWithReturn(service, (cs, ids) => cs.GetLoggedOnUser(ids), "GetLoggedOnUser", context, new[] { cfid });
            }
            CompanyFileAvailability availability;
            // If the file ID is absent from the dictionary, availability keeps the enum's default
            // value rather than any reported state.
            user.CompanyFileAvailability.TryGetValue(cfid, out availability);
            if (availability == CompanyFileAvailability.ServiceMissing)
            {
                throw new HuxleyApplicationException(ExceptionCodes.DailyUpkeepRequired);
            }

            var environment = context.CloudContext;

            // A file listed as missing still passes when the service reports it Present; the
            // unavailable list below is applied unconditionally.
            if (environment.MissingCompanyFiles != null && environment.MissingCompanyFiles.Contains(cfid) &&
                availability != CompanyFileAvailability.Present)
            {
                alert.Show(MessageBoxAlertType.Message, Languages.Welcome_CompanyFile_NotFound);
                return false;
            }

            if ((environment.UnavailableCompanyFiles != null) && environment.UnavailableCompanyFiles.Contains(cfid))
            {
                alert.Show(MessageBoxAlertType.Error, Languages.UserLogin_CloudCompanyFileNotAvailableToUser, Languages.UserLogin_CannotOpenCompanyFile_Title, MessageBoxAlertButtons.Close, null, Languages.MessageBoxAlert_Close);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the prefix's length is skipped, not its text. The remainder must be a GUID string,
        /// or Guid.Parse throws FormatException.
        /// </summary>
        public static Guid ExtractCompanyFileId(string fileName)
        {
            return Guid.Parse(fileName.Substring(CompanyFileConstants.CloudFilePrefix.Length));
        }

        Guid IOnlineCompanyFileHelper.ExtractCompanyFileId(string fileName)
        {
            return ExtractCompanyFileId(fileName);
        }

        public void LaunchPortalUriToUpdateSubscription(IUIContext context, Guid companyFileId, Guid? dataFileGuid, DialogResultStatus dialogResultStatus, IValnevikPortalSettingsHelper portalSettingsHelper)
        {
            // Without a data file GUID, no browser is launched and nothing is reported.
            if (!dataFileGuid.HasValue)
            {
                return;
            }

            Win32Wrapper.LaunchWebBrowser(ConstructValnevikPortalUri(context, companyFileId, dataFileGuid.Value, dialogResultStatus, portalSettingsHelper));
        }

        private static string ConstructValnevikPortalUri(IUIContext context, Guid companyFileId, Guid dataFileGuid, DialogResultStatus dialogResultStatus, IValnevikPortalSettingsHelper portalSettingsHelper)
        {
            var countrySettings = portalSettingsHelper.GetCountryPortalSettingsFromConfig(context.ProductProfile.ComplianceRegion);
            // The serial number is fetched from the service before the status is checked, so an
            // unsupported status still costs one service call.
            var serialNumberForCompanyFile = GetSerialNumberForCompanyFile(context, companyFileId);
            string portalRedirectUri = null;
            switch (dialogResultStatus)
            {
                case DialogResultStatus.SBUFSTGracePeriod:
                    portalRedirectUri = countrySettings.GracePeriodUrl;
                    break;
                case DialogResultStatus.SBUFSAPostGracePeriod:
                    portalRedirectUri = countrySettings.PostGracePeriodUrl;
                    break;
                case DialogResultStatus.SBUFSEnded:
                    portalRedirectUri = countrySettings.ExpiredUrl;
                    break;
            }

            // Statuses other than the three listed leave the URL null, and a blank configured URL
            // is treated the same way; both end in InvalidDataException.
            if (string.IsNullOrWhiteSpace(portalRedirectUri))
            {
                throw new InvalidDataException("Could not find a valid URL");
            }

            // The template takes the serial number as {0} and the data file GUID as {1}; a
            // placeholder beyond {1} would throw FormatException here.
            return string.Format(portalRedirectUri, serialNumberForCompanyFile, dataFileGuid);
        }

        private static string GetSerialNumberForCompanyFile(IServiceCreator context, Guid companyFileId)
        {
            // Needs only the service-creating part of the context, so any IServiceCreator works.
            return context.CreateCollabService<ICloudFileClientService>().GetSerialNumberForCompanyFile(companyFileId);
        }
    }
}
