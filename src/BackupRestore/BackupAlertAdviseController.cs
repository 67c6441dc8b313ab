/*
 * Exposes backup-reminder state for the open company file: the last backup date from company
 * settings, whether the file is an online one, and a setter for the user's prompt-on-close
 * preference. The setter changes the preference in memory, saves it through the user preferences
 * service, records a telemetry event and then clears the cached preferences so later reads reload
 * them.
 */
using System;

using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.BackupRestore
{
    public class BackupAlertAdviseController : BaseController
    {
        public DateTime? LastBackupDate
        {
            get { return CompanySettings == null ? (DateTime?)null : CompanySettings.LastBackupDate; }
        }

        /// <summary>
        /// Returns a value indicating if the current file is stored in the cloud.
        /// </summary>
        public bool IsCloudFile
        {
            get
            {
                // Only a CompanyFileType in the first entry parameter is accepted; Online and SBS
                // count as cloud files, every other type as local, and a missing or differently
                // typed first parameter throws.
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 0 && EntInfo.Parameters[0] is CompanyFileType)
                {
                    var type = (CompanyFileType)EntInfo.Parameters[0];
                    return type == CompanyFileType.Online || type == CompanyFileType.SBS;
                }

                throw new ArgumentException("CompanyFileType is expected as the first parameter");
            }
        }

        private ITelemetryTracker Tracker()
        {
            // A new tracker is built on each call from the cloud context version and the telemetry
            // setting.
            return new TelemetryTracker(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled);
        }

        /// <summary>
        /// Method to save the backup prompt preference.
        /// </summary>
        /// <param name="value">new value for PromptForDataBackupOnClose preference</param>
        public void SetPromptForDataBackupOnClose(bool value)
        {
            var preferences = UserPreferences;

            if (preferences != null)
            {
                UserPreferences.PromptForDataBackupOnClose = value;

                // Only UIUserPreferences carries the business object the service saves, so other
                // preference types are changed in memory but not persisted.
                var uiPref = UserPreferences as UIUserPreferences;
                if (uiPref == null)
                {
                    return;
                }
                var service = Context.CreateService<IUserPreferencesService>();
                if (service == null)
                {
                    return;
                }
                service.SetPreferences(uiPref.BusinessObject);

                Tracker().TrackChangeBackupReminderPreference(value);

                Context.ClearCache(SetType.UserPreferences);
            }
        }
    }
}
