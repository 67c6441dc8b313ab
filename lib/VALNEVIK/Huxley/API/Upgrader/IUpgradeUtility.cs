using System;
using System.Security;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Library;

namespace VALNEVIK.Huxley.API.Upgrader
{
    /// <summary>Reads a company file of the older desktop format: its edition, serial number, file id and sign-in.</summary>
    public interface IUpgradeUtility : IDisposable
    {
        ProductCode GetProductCode(string fileName, out bool highLevelFeaturesUsed, out UpgradeFileFeatures fileFeatures);
        bool MYOLoginVerifier(RepositoryDetails repositoryDetails, string userName, SecureString password);
        string GetSerialNumber(string fileName);
        int GetCdfid(string fileName);
        bool IsMultiCurrencyProduct(string fileName);
    }
}
