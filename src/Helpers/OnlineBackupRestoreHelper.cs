/*
 * Supports online backup and restore for a company. It checks whether the feature applies, lists
 * the other logged-on users, and builds and parses backup names that end in a Unix-seconds suffix.
 * It also sorts backups into point-in-time and automatic ones, and estimates restore time from
 * blob size. The naming methods share OnlineBackupNameSeparator, so names made by
 * GenerateBackupNameWithTimestamp are recognised by IsPointInTimeBackup and shortened back by
 * StripTimestampFromBackupName.
 */
using VALNEVIK.Huxley.UI.API.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OnlineBackupRestoreHelper : IOnlineBackupRestoreHelper
    {
        /// <summary>
        /// The constructor and ResetContext both throw on null, so Context is never null once an
        /// instance exists.
        /// </summary>
        protected IUIContext Context { get; private set; }

        /// <summary>
        /// These are the upper bounds of the first three segments in EstimateFileSizeMb; anything
        /// above HigherBreakpointMb uses the right-hand segment.
        /// </summary>
        private const double LowestBreakpointMb = 1.0;
        private const double LowerBreakpointMb = 10.0;
        private const double HigherBreakpointMb = 30.0;
        
        private const double LeftSlope = 110.64757254506041;
        private const double LeftIntercept = 67.05927236463101;
        private const double LeftMidSlope = 100.64757254506041;
        private const double LeftMidIntercept = 727.059272364631;
        private const double RightMidSlope = 45.64757254506042;
        private const double RightMidIntercept = 410.059272364631;
        private const double RightSlope = 17.464788732394336;
        private const double RightIntercept = 2732.6760563380303;
        
        public static readonly string OnlineBackupNameSeparator = "_";

        public OnlineBackupRestoreHelper(IUIContext ctxt)
        {
            ResetContext(ctxt);
        }

        public void ResetContext(IUIContext ctxt)
        {
            Context = ctxt ?? throw new ArgumentNullException(nameof(ctxt));
        }
        
        public bool IsOnlineBackupRestoreEnabled()
        {
            // A local file never uses online backup; otherwise the company preference decides, and
            // missing preferences count as false.
            if (Context.IsLocalFile)
                return false;
            
            return Context.CompanyPreferences?.UseOnlineBackupRestore ?? false;
        }

        public IEnumerable<string> GetRemainderOfLoggedOnUsers(string loggedOnUserNames, string currentUserName)
        {
            if (string.IsNullOrEmpty(loggedOnUserNames))
            {
                return new List<string>();
            }

            // The filter lambda captures this flag so that only the first entry matching the
            // current user is removed; ToList runs the query at once, so the flag is used in a
            // single pass.
            var foundFirst = false;

            // Example: "ann\n Bob \nANN" with current user "Ann" gives ["Bob", "ANN"], because the
            // match ignores case and only the first match is removed.
            return loggedOnUserNames.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(u => {
                return u.Trim();
            }).Where(
                u => {
                    // Entries made only of whitespace survive the split but are empty after Trim,
                    // so they are dropped here.
                    if (string.IsNullOrEmpty(u))
                        return false;
                    if (!foundFirst && u.Equals(currentUserName, StringComparison.OrdinalIgnoreCase))
                    {
                        foundFirst = true;
                        return false;
                    }
                    return true;
                }
            ).ToList();
        }

        public string GenerateBackupNameWithTimestamp(string backupName, int maxLength)
        {
            var unixTimestampSeconds = GetCurrentUnixTime();

            // in this format the unix timestamp is only 10 characters long, which gives us a 
            // little bit more space in backup name
            string resultName = $"{backupName}{OnlineBackupNameSeparator}{unixTimestampSeconds}";
            // Example: "Books" plus "_" plus a 10-digit seconds value is 16 characters, so a
            // maxLength of 15 throws.
            if (resultName.Length > maxLength)
            {
                throw new ArgumentException("Backup name with timestamp exceeds maximum allowed length.");
            }

            return resultName;
        }

        public string StripTimestampFromBackupName(string backupNameWithTimestamp)
        {
            if (string.IsNullOrEmpty(backupNameWithTimestamp))
            {
                return backupNameWithTimestamp;
            }

            // The cut is made at the last separator, so underscores inside a name are kept:
            // "My_Books_1234567890" gives "My_Books". Any final segment is removed, whether or not
            // it is a timestamp, so "My_Books" gives "My".
            var separatorIndex = backupNameWithTimestamp.LastIndexOf(OnlineBackupNameSeparator, StringComparison.Ordinal);
            
            if (separatorIndex < 0)
            {
                return backupNameWithTimestamp;
            }

            return backupNameWithTimestamp.Substring(0, separatorIndex);
        }

        public long GetCurrentUnixTime()
        {
            // this constructs utc-based time
            return System.DateTimeOffset.Now.ToUnixTimeSeconds();
        }

        public Guid GenerateRequestId()
        {
            return Guid.NewGuid();
        }

        public bool IsPointInTimeBackup(string originalBackupName)
        {
            if (string.IsNullOrEmpty(originalBackupName))
            {
                return false;
            }

            var separatorIndex = originalBackupName.LastIndexOf(OnlineBackupNameSeparator, StringComparison.Ordinal);

            // this can not work if the backup name separator is at the last character
            if (separatorIndex < 0 || separatorIndex >= (originalBackupName.Length - 1))
            {
                return false;
            }

            // The suffix must be at least 10 characters and all digits: "Books_1234567890" is true
            // and "Books_v2" is false.
            var potentialTimestampStr = originalBackupName.Substring(separatorIndex + 1);

            return (potentialTimestampStr.Length >= 10) && potentialTimestampStr.All(char.IsDigit);
        }

        public bool IsAutoBackup(string originalBackupName)
        {
            if (string.IsNullOrEmpty(originalBackupName))
            {
                return false;
            }

            // The name must start with "auto-" in any case and be exactly 15 characters long,
            // which leaves 10 characters after the prefix.
            return originalBackupName.StartsWith("auto-", StringComparison.OrdinalIgnoreCase)
                && (originalBackupName.Length == 15);
        }

        public double EstimateFileSizeMb(double blobSizeMb)
        {
            // Negative sizes give 0. Otherwise the first segment whose upper bound covers the size
            // is used; for example, 5 MB gives 100.64757 × 5 + 727.05927 ≈ 1230.30.
            if (blobSizeMb < 0)
            {
                return 0;
            }

            if (blobSizeMb <= LowestBreakpointMb)
            {
                return LeftSlope * blobSizeMb + LeftIntercept;
            }

            if (blobSizeMb <= LowerBreakpointMb)
            {
                return LeftMidSlope * blobSizeMb + LeftMidIntercept;
            }

            if (blobSizeMb <= HigherBreakpointMb)
            {
                return RightMidSlope * blobSizeMb + RightMidIntercept;
            }

            return RightSlope * blobSizeMb + RightIntercept;
        }

        public int GetEstimatedTimeToRestore(long blobSize)
        {
            // The byte count is divided by 1,048,576, so 5,242,880 bytes is 5.0 and estimates
            // about 1230.3, which falls in the 40 band; 0 bytes estimates about 67.06 and gives
            // 20.
            double blobSizeMb = blobSize / (1024.0 * 1024.0);
            double fileSizeMb = EstimateFileSizeMb(blobSizeMb);
            int restoreTime = 0;
            // There are three bands on the estimated size: up to 500 gives 20, up to 2000 gives
            // 40, and anything larger gives 60.
            if (fileSizeMb <= 500)
            {
                restoreTime = 20;
            }
            else if (fileSizeMb > 500 && fileSizeMb <= 2000)
            {
                restoreTime = 40;
            }
            else
            {
                restoreTime = 60;
            }
            
            return restoreTime;
        }
    }
}
