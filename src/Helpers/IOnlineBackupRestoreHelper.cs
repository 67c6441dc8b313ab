/*
 * Collects helper steps for online backup and restore. It adds or strips timestamps on backup
 * names and classifies names as point-in-time or automatic. It also supplies Unix time and new
 * request ids, lists other logged-on users, resets context, and gives estimates.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IOnlineBackupRestoreHelper
    {
        bool IsOnlineBackupRestoreEnabled();

        void ResetContext(IUIContext ctxt);

        IEnumerable<string> GetRemainderOfLoggedOnUsers(string loggedOnUserNames, string currentUserName);

        string GenerateBackupNameWithTimestamp(string backupName, int maxLength);

        string StripTimestampFromBackupName(string backupNameWithTimestamp);

        long GetCurrentUnixTime();

        Guid GenerateRequestId();

        bool IsPointInTimeBackup(string originalBackupName);

        bool IsAutoBackup(string originalBackupName);

        /// <summary>
        /// The two estimates take different inputs: file size takes megabytes as a double, while
        /// restore time takes a raw long blob size.
        /// </summary>
        double EstimateFileSizeMb(double blobSizeMb);
        int GetEstimatedTimeToRestore(long blobSize);
    }
}
