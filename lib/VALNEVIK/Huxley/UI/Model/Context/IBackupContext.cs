/*
 * Declares what the backup screen needs: a backup manager, a cloud file client service, and the
 * open company file's id.
 */
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the backup screen.</summary>
    public interface IBackupContext : IUIContext
    {
        IBackupManager BackupManager { get; }
        ICloudFileClientService CloudFileClientService { get; }
        Guid GetCompanyFileId();
    }
}
