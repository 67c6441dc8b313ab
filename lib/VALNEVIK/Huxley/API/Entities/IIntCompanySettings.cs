/*
 * Settable company settings extending ICompanySettings with a backup folder, a last backup date
 * and an accountant id.
 */
using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IIntCompanySettings : ICompanySettings
    {
        string BackupDirName { get; set; }
        DateTime? LastBackupDate { get; set; }
        int AOAccountantId { get; set; }
    }
}
