/*
 * Creates the office helpers behind their interfaces, here DataExtractor and
 * WordMailMergeProvider, so callers depend only on IDataExtractor and IMailMergeProvider; each
 * call returns a new instance.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;

namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>Makes the helpers that work through the office programs.</summary>
    public static class OfficeAutomationFactory
    {
        public static IDataExtractor CreateDataExtractor(DataExportType type, IEnumerable<IMailMergeData> rows)
        {
            return new DataExtractor(type, rows);
        }

        public static IMailMergeProvider CreateMailMergeProvider()
        {
            return new WordMailMergeProvider();
        }
    }
}
