using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata
{
    /// <summary>
    /// Reads what a company file says of itself without opening it for use: the company's name,
    /// product, region and the program version that wrote it (the version of this program for a
    /// file that does not record one).
    /// </summary>
    public class FileMetadataService : IFileMetadataService
    {
        /// <summary>Reading only, whatever access is asked for: nothing here writes the file.</summary>
        public FileMetadataService(bool writeAccess)
        {
        }

        public IDictionary<string, string> GetFileMetaData(string companyFilePath)
        {
            var settings = JObject.Parse(File.ReadAllText(companyFilePath))["VALNEVIK.Huxley.UI.Model.Context.CompanySettings"]?.First;
            var version = typeof(FileMetadataService).Assembly.GetName().Version;
            return new Dictionary<string, string>
            {
                { "CompanyName", (string)settings?["CompanyName"] },
                { "ProductCode", (string)settings?["ProductCode"] },
                { "ComplianceRegion", (string)settings?["ComplianceRegion"] },
                { "MajorVersion", (string)settings?["MajorVersion"] ?? version.Major.ToString() },
                { "MinorVersion", (string)settings?["MinorVersion"] ?? version.Minor.ToString() },
            };
        }
    }
}
