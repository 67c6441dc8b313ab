using VALNEVIK.Huxley.API.Core.Server;

namespace VALNEVIK.Huxley.BusinessLayer.Framework.Utilities
{
    public static class DatabaseInformationHelper
    {
        /// <summary>The company file at that path; a report service file is the same file.</summary>
        public static IHuxleyConnectionInformation GetDatabaseInformation(string filePath, bool isReportServiceFile)
        {
            return new CompanyFileConnectionInformation(filePath);
        }

        public static IHuxleyConnectionInformation GetDatabaseInformation(string filePath)
        {
            return new CompanyFileConnectionInformation(filePath);
        }

        private class CompanyFileConnectionInformation : IHuxleyConnectionInformation
        {
            public CompanyFileConnectionInformation(string filePath)
            {
                FilePath = filePath;
            }

            public string FilePath { get; }

            /// <summary>A company file is one file on disk, so connecting to it is opening it.</summary>
            public VALNEVIK.Huxley.API.Core.ICompanyFile CreateConnection()
            {
                return VALNEVIK.Huxley.Services.Core.CompanyFileDatabase.Open(FilePath);
            }
        }
    }
}
