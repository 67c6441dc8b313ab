/*
 * Lets an import report a single result by wrapping it in a one-item array.
 */
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public static class ImportTrackerExtensions
    {
        /// <summary>Reports one more record's result.</summary>
        public static void UpdateProgress(this IImportTracker tracker, int currentCount, IImportResult result)
        {
            tracker.UpdateProgress(currentCount, new[] { result });
        }
    }
}
