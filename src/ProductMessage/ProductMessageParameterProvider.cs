/*
 * Reads, once at construction, the region, product, licence, version and user details that are
 * sent to the message server. Installed client versions come from the registry helper, with the
 * lookup chosen by update type.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.WinRegistry;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
    public class ProductMessageParameterProvider : IProductMessageParameterProvider
    {
        private readonly IWinRegistryHelper _registryHelper;
        private readonly IUICompanyFile _companyFile;

        public ProductMessageParameterProvider(IUICompanyFile companyFile, IWinRegistryHelper registryHelper, UpdateType updateType, string username)
        {
            _companyFile = companyFile;
            _registryHelper = registryHelper;

            // Values are read here once, not on each property access.
            Region = _companyFile.ProductProfile.ComplianceRegion;
            ProductCode = _companyFile.ProductProfile.ProductCode;
            SerialNumber = _companyFile.Licence.SerialNumber;
            ProductVersion = _companyFile.Application.Version;
            InstalledVersions = GetInstalledVersion(updateType);
            // Only ClientInstaller counts as a client installer, and every other update type gives
            // false.
            IsClientInstaller = updateType == UpdateType.ClientInstaller;
            FileVersion = companyFile.Application.FileVersion;
            // A licence with no data-file GUID reports the string form of Guid.Empty.
            CompanyFileId = (companyFile.Licence.DataFileGuid ?? Guid.Empty).ToString();
            Username = username;
        }

        /// <summary>
        /// ClientInstaller reads the client installer's version list, and every other update type
        /// reads the full installer's list. Both take the running application version.
        /// </summary>
        private IEnumerable<Version> GetInstalledVersion(UpdateType updateType)
        {
            return updateType == UpdateType.ClientInstaller ?
                _registryHelper.GetClientInstallerClientVersions(_companyFile.Application.Version) :
                _registryHelper.GetFullInstallerClientVersions(_companyFile.Application.Version)
            ;
        }

        public ComplianceRegion Region { get; private set; }
        public ProductCode ProductCode { get; private set; }
        public Version ProductVersion { get; private set; }
        public IEnumerable<Version> InstalledVersions { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsClientInstaller { get; private set; }
        public string CompanyFileId { get; private set; }
        public string Username { get; private set; }
        public Version FileVersion { get; set; }
    }
}
