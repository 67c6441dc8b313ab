using System;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The company file a sign-in is for.</summary>
    public class CompanyFileInformation
    {
        public string CompanyFileName { get; set; }

        /// <summary>The id of an online company file, or null for a file on disk.</summary>
        public Guid? GetCloudFileId()
        {
            return CompanyFileConstants.IsCloudFile(CompanyFileName)
                ? Guid.Parse(CompanyFileName.Substring(CompanyFileConstants.CloudFilePrefix.Length))
                : (Guid?)null;
        }
    }
}
