using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    /// <summary>
    /// Static helpers used by the offline-file upload flow to load an <see cref="IUICompanyFile"/>
    /// and to dispose it once it is no longer needed.
    /// </summary>
    public static class UploadOfflineFileUtilities
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Opens the offline company file at the specified path through a login context created by the
        /// supplied presenter. Returns null if the file cannot be opened.
        /// </summary>
        public static IUICompanyFile GetOfflineCompanyFile(string sourceFilePath, IUIViewPresenter presenter)
        {
            // A blank path returns null without any attempt to open a file.
            if (string.IsNullOrWhiteSpace(sourceFilePath))
            {
                return null;
            }

            try
            {
                var connection = VALNEVIK.Huxley.BusinessLayer.Framework.Utilities.DatabaseInformationHelper
                    .GetDatabaseInformation(sourceFilePath, isReportServiceFile: false)
                    .CreateConnection();

                var context = presenter.GetNewContext(UIViewType.Login) as VALNEVIK.Huxley.UI.Model.Context.IUserLoginContext;
                if (context == null)
                {
                    Logger.Warning("Unable to create a user-login context for offline-file activation validation.");
                    return null;
                }

                // Callers release the returned file with ReleaseOfflineCompanyFile.
                return context.GetCompanyFile(connection);
            }
            catch (System.Exception ex)
            {
                Logger.ErrorException("Failed to obtain the offline company file.", ex);
            }

            // Any failure to open the file is logged and reported as null; nothing is thrown to
            // the caller.
            return null;
        }

        /// <summary>
        /// Best-effort cleanup of an offline company file obtained via <see cref="GetOfflineCompanyFile"/>.
        /// Suppresses all exceptions; logs at warning level if any failure occurs.
        /// </summary>
        public static void ReleaseOfflineCompanyFile(
            IUICompanyFile companyFile,
            IUIViewPresenter presenter)
        {
            // Each step runs even if an earlier one failed, in the order close, remove from
            // presenter, clean up.
            if (companyFile == null)
            {
                return;
            }

            TryAndLogWarningIfNecessary(cf => cf.Close(false), companyFile,
                "Failed to Close the offline company file after activation validation.");

            TryAndLogWarningIfNecessary(cf => presenter.RemoveCompanyFile(cf), companyFile,
                "Failed to Remove the offline company file after activation validation.");

            TryAndLogWarningIfNecessary(cf => cf.Cleanup(), companyFile,
                "Failed to cleanup the offline company file after activation validation.");
        }

        private static void TryAndLogWarningIfNecessary(System.Action<IUICompanyFile> a, IUICompanyFile companyFile,
            string message)
        {
            try
            {
                a(companyFile);
            }
            catch (System.Exception ex)
            {
                Logger.WarningException(message, ex);
            }
        }
    }
}
