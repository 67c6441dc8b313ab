/*
 * Answers the update checker's questions about a company file identified by its URI. Each query
 * delegates to the MDI parent controller with the stored URI, and the update type is returned as
 * given. Nothing is cached, so every call repeats the controller lookup.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.UI.Controllers.Application;
    using VALNEVIK.Huxley.UI.Model.Interfaces;

    public class CompanyFileUriUpdateContext : IUpdateContext
    {
        private readonly UpdateType _updateType;
        private readonly string _companyFileUri;
        private readonly CSMDIParentController _controller;

        /// <summary>
        /// No argument is checked for null; a null controller fails only when a query method is
        /// first called.
        /// </summary>
        public CompanyFileUriUpdateContext(string companyFileUri, CSMDIParentController controller, UpdateType updateType)
        {
            this._companyFileUri = companyFileUri;
            this._controller = controller;
            this._updateType = updateType;
        }

        public string GetCompanyFileSerialNumber()
        {
            return this._controller.GetCompanyFileSerialNumber(this._companyFileUri);
        }

        public bool IsCompanyFileReadOnly()
        {
            return this._controller.IsFileReadOnly(this._companyFileUri);
        }

        public ComplianceRegion GetCompanyFileComplianceRegion()
        {
            return this._controller.GetCompanyFileComplianceRegion(this._companyFileUri);
        }

        public ProductCode GetCompanyFileProductCode()
        {
            return this._controller.GetCompanyFileProductCode(this._companyFileUri);
        }

        public UpdateType UpdateType
        {
            get { return this._updateType; }
        }

        public bool IsNetworkRemoteServer()
        {
            return this._controller.IsNetworkRemoteServer(this._companyFileUri);
        }

        public IServerAddressInfomation GetServerLocatorInformation()
        {
            return this._controller.GetServerLocatorInformation(this._companyFileUri);
        }
    }
}
