using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    /// <summary>
    /// Context for the update of a compay file
    /// </summary>
    public interface IUpdateContext
    {
        /// <summary>
        /// Gets the desired serial number.
        /// </summary>
        /// <returns>serial number</returns>
        string GetCompanyFileSerialNumber();

        /// <summary>
        /// Whether the company file is read only
        /// </summary>
        /// <returns>read only</returns>
        bool IsCompanyFileReadOnly();

        /// <summary>
        /// Gets the compliance region.
        /// </summary>
        /// <returns>the compliance region for the coy file</returns>
        ComplianceRegion GetCompanyFileComplianceRegion();

        /// <summary>
        /// Gets the product code.
        /// </summary>
        /// <returns>the product for the coy file</returns>
        ProductCode GetCompanyFileProductCode();

        /// <summary>
        /// Gets the type of the update.
        /// </summary>
        /// <value>
        /// The type of the update.
        /// </value>
        UpdateType UpdateType { get; }

        /// <summary>
        /// Determines whether coy file is connected to network server
        /// </summary>
        bool IsNetworkRemoteServer();

        /// <summary>
        /// Gets the server locator information
        /// </summary>
        IServerAddressInfomation GetServerLocatorInformation();
    }
}
