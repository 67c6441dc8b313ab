using VALNEVIK.Huxley.API.Core.Server;

namespace VALNEVIK.Huxley.BusinessLayer.Framework.Utilities
{
    public static class DatabaseInformationHelper
    {
        /// <summary>The company file at that path; a report service file is the same file.</summary>
        public static IHuxleyConnectionInformation GetDatabaseInformation(string filePath, bool isReportServiceFile)
        {
            return new HuxleyConnectionInformation(filePath);
        }

        public static IHuxleyConnectionInformation GetDatabaseInformation(string filePath)
        {
            return new HuxleyConnectionInformation(filePath);
        }
    }
}
