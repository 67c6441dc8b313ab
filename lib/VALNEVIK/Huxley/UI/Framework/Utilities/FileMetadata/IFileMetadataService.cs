/*
 * Reads a company file's metadata as string key–value pairs.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata
{
    public interface IFileMetadataService
    {
        IDictionary<string, string> GetFileMetaData(string companyFilePath);
    }
}
