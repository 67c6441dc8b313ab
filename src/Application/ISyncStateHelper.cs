/*
 * Read-only queries that decide whether sync and its menu are available, and classify a file by
 * path, URI, sync folder or local check-out state.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    using System;

    public interface ISyncStateHelper
    {
        bool IsSyncMenuAvailable();

        bool IsSyncAvailable();

        bool IsSyncFile(string localFilePath);

        bool IsSyncFileUri(string companyFileUri);

        bool IsInSyncFolder(string companyFileName);

        bool IsCompanyFileCheckedOutLocally(Guid companyFileId);

        bool IsCompanyFileCheckedoutLocally();
    }
}
