using System;

namespace VALNEVIK.Huxley.Utilities.Context
{
    public static class CompanyFileConstants
    {
        /// <summary>Online company files are named "CLOUD:" followed by the file's id.</summary>
        public const string CloudFilePrefix = "CLOUD:";

        public static bool IsCloudFile(string companyFileName)
        {
            return companyFileName != null && companyFileName.StartsWith(CloudFilePrefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
