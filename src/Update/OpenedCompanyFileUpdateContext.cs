/*
 * Answers the update checker's questions about the company file that is currently open. Licence,
 * product profile and connection details are read straight from the IUICompanyFile rather than
 * looked up by URI, and the update type is returned as given.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Interfaces;

    public class OpenedCompanyFileUpdateContext : IUpdateContext
    {
        private readonly UpdateType _updateType;
        private readonly IUICompanyFile _activeCompanyFile;
        public OpenedCompanyFileUpdateContext(IUICompanyFile activeCompanyFile, UpdateType updateType)
        {
            this._activeCompanyFile = activeCompanyFile;
            this._updateType = updateType;
        }

        public string GetCompanyFileSerialNumber()
        {
            var companyFileLicence = this._activeCompanyFile.Licence;
            // A file without a licence reports an empty serial number rather than throwing.
            if (companyFileLicence == null)
            {
                return string.Empty;
            }

            return companyFileLicence.SerialNumber;
        }

        public bool IsCompanyFileReadOnly()
        {
            return this._activeCompanyFile.IsReadOnly;
        }

        public ComplianceRegion GetCompanyFileComplianceRegion()
        {
            return this._activeCompanyFile.ProductProfile.ComplianceRegion;
        }

        public ProductCode GetCompanyFileProductCode()
        {
            return this._activeCompanyFile.ProductProfile.ProductCode;
        }

        public UpdateType UpdateType
        {
            get { return this._updateType; }
        }

        public bool IsNetworkRemoteServer()
        {
            // Counts as a remote network server only when all three hold: the connection allows
            // network mode, is not purely in-process, and does not point at a local server.
            return this._activeCompanyFile.Connection.IsForInProcOrNetworkMode && !this._activeCompanyFile.Connection.IsForInProcMode
                   && !this._activeCompanyFile.IsConnectionToLocalServer;
        }

        public IServerAddressInfomation GetServerLocatorInformation()
        {
            // Each call returns a new object holding the connection's server name and the file's
            // server locator port.
            var serverLocatorInformation = ARLiveDynamicType<IServerAddressInfomation>.NewInstance();
            serverLocatorInformation.ServerName = this._activeCompanyFile.Connection.Server;
            serverLocatorInformation.PortNumber = this._activeCompanyFile.ServerLocatorPort;
            return serverLocatorInformation;
        }
    }
}
