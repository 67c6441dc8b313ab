/*
 * Turns an update context into an UpdateRequest for the update services. It fills in region,
 * product code, serial number, read-only state and the application's version and file version,
 * plus the installed client versions read from the Windows registry. Which registry lookup is used
 * depends on whether the update is a client-installer update.
 */
using System;
using System.Collections.Generic;
using AccountRight.UpdateServices;
using AccountRight.UpdateServices.Model;
using AccountRight.UpdateServices.Model.Api;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.WinRegistry;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class UpdateRequestBuilder : IUpdateRequestBuilder
    {
        private readonly IUIApplication _application;
        private readonly string _serviceUrl;
        private readonly IWinRegistryHelper _winRegistryHelper;

        /// <summary>
        /// A null registry helper is replaced by a WinRegistryHelper, so callers can pass a
        /// substitute or rely on the default.
        /// </summary>
        public UpdateRequestBuilder(IUIApplication application, string serviceUrl, IWinRegistryHelper winRegistryHelper = null)
        {
            _application = application;
            _serviceUrl = serviceUrl;
            _winRegistryHelper = winRegistryHelper ?? new WinRegistryHelper();
        }

        public UpdateRequest BuildRequest(IUpdateContext updateContext, bool resume = false, bool waitForLonger = false)
        {
            // With UpdateType.None an empty request is returned, and neither the registry nor the
            // context's company file values are read.
            if (updateContext.UpdateType == UpdateType.None)
                return new UpdateRequest();

            var isClientInstallerUpdate = updateContext.UpdateType == UpdateType.ClientInstaller;

            var productVersions =
                GetInstalledProductVersions(
                    new Version(_application.Version.Major, _application.Version.Minor),
                    isClientInstallerUpdate);

            return new UpdateRequest
            {
                CountryCode = updateContext.GetCompanyFileComplianceRegion().ToString(),
                ProductCode = (int)updateContext.GetCompanyFileProductCode(),
                SerialNumber = updateContext.GetCompanyFileSerialNumber(),
                VersionOfProduct = new Version (_application.Version.Major, _application.Version.Minor, 0, 0),
                InstalledVersions = productVersions,
                IsClientInstallerUpdate = isClientInstallerUpdate,
                FileVersion = _application.FileVersion,
                ServiceUrl = _serviceUrl,
                IsReadOnly = updateContext.IsCompanyFileReadOnly(),
                IsResuming = resume,

                DownloadFolder = PathUtils.GetUserTempPath(true),
                WaitForLonger = waitForLonger,
            };
        }

        private IEnumerable<Version> GetInstalledProductVersions(Version currentClientVersionAsMajorMinorOnly, bool isClientInstallerUpdate)
        {
            return isClientInstallerUpdate
                ? _winRegistryHelper.GetClientInstallerClientVersions(currentClientVersionAsMajorMinorOnly)
                : _winRegistryHelper.GetFullInstallerClientVersions(currentClientVersionAsMajorMinorOnly);
        }
    }
}
