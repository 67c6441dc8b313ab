using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The user's choices about employee onboarding reminders, kept per company file.</summary>
    public static class FlareOnboardUserSettingsStorageHelper
    {
        public static bool IsNoDefaultSuperFundInviteReminderSuppressed(string dataFileKey)
        {
            return UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.NoDefaultSuperFundInviteReminder, dataFileKey);
        }
    }
}
