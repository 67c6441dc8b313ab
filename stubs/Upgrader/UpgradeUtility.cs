// Stands in for the upgrader of the older desktop company file format, another program's engine
// that cannot be had here. It can read no older-format file, so every question about one is
// answered with the upgrader's error that the file cannot be read.
using System;
using System.IO;
using System.Security;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Library;
using VALNEVIK.Huxley.API.Upgrader;

namespace VALNEVIK.Huxley.UpgradeUtility
{
    public class UpgradeUtility : IUpgradeUtility
    {
        public UpgradeUtility(Version huxleyVersion, int featureSetMask, bool allowV19MulticurrencyMigration)
        {
        }

        public ProductCode GetProductCode(string fileName, out bool highLevelFeaturesUsed, out UpgradeFileFeatures fileFeatures)
        {
            throw CannotRead(fileName);
        }

        public bool MYOLoginVerifier(RepositoryDetails repositoryDetails, string userName, SecureString password)
        {
            throw CannotRead(Path.Combine(repositoryDetails.Location, repositoryDetails.Name));
        }

        public string GetSerialNumber(string fileName)
        {
            throw CannotRead(fileName);
        }

        public int GetCdfid(string fileName)
        {
            throw CannotRead(fileName);
        }

        public bool IsMultiCurrencyProduct(string fileName)
        {
            throw CannotRead(fileName);
        }

        public void Dispose()
        {
        }

        internal static HuxleyUpgraderException CannotRead(string fileName)
        {
            return File.Exists(fileName)
                ? new HuxleyUpgraderException(ExceptionCodes.LegacyCompanyFileUnreadable, $"{fileName} is not an older-format company file that can be read here.")
                : new HuxleyUpgraderException(ExceptionCodes.FileNotFound, $"{fileName} was not found.");
        }
    }
}
