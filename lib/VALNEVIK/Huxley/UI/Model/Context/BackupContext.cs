/*
 * Gives the backup screen a backup manager bound to the open company file's database, the cloud
 * file client service and the company file id.
 */
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the backup screen: backs up the open company file.</summary>
    public class BackupContext : UIContext, IBackupContext
    {
        public BackupContext(IUIContext session) : base(session)
        {
            // The manager is made once per context, so every backup started from this context goes
            // through the same manager.
            BackupManager = new BackupManager(Database);
        }

        public IBackupManager BackupManager { get; }

        public ICloudFileClientService CloudFileClientService => CreateCollabService<ICloudFileClientService>();

        /// <summary>
        /// Guid.Empty is returned when the licence holds no data file id.
        /// </summary>
        public Guid GetCompanyFileId() => CompanyLicence.DataFileGuid ?? Guid.Empty;
    }
}
