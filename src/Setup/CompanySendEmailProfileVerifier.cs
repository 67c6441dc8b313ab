/*
 * Cleans up the company's default send-email profile before use by putting back values from the
 * original profile where the edited ones are blank, padded with whitespace or not shaped like an
 * email address. The profile is cleared when there is neither a default profile id nor online
 * email. Nothing changes when online email is on or no original is given.
 */
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{

    public class CompanySendEmailProfileVerifier
    {
        public void VerifyAndPrepareObject(ICompanySendEmailProfile originalCompanySendEmailProfile,
            IIntCompanyPreferences container)
        {
            if (!container.DefaultSendEmailProfileId.HasValue && !container.IsOnlineEmail)
            {
                container.DefaultSendEmailProfile = null;
                return;
            }

            if (originalCompanySendEmailProfile == null)
            {
                return;
            }

            // From here on the container has a DefaultSendEmailProfileId and is not using online
            // email, so its DefaultSendEmailProfile is read directly.
            if (container.IsOnlineEmail)
            {
                return;
            }

            var fromName = container.DefaultSendEmailProfile.FromName;
            // IsNullOrEmpty runs first, so the first- and last-character checks never index an
            // empty string.
            if (IsNullOrEmpty(fromName) || FirstCharIsWhitespace(fromName) || LastCharIsWhitespace(fromName))
            {
                container.DefaultSendEmailProfile.FromName = originalCompanySendEmailProfile.FromName;
            }

            var replyToEmail = container.DefaultSendEmailProfile.ReplyToEmail;
            if (IsNullOrEmpty(replyToEmail) || FirstCharIsWhitespace(replyToEmail) || LastCharIsWhitespace(replyToEmail) || !IsEmailFormRegexMatch(replyToEmail))
            {
                container.DefaultSendEmailProfile.ReplyToEmail = originalCompanySendEmailProfile.ReplyToEmail;
            }
            // The CC address is checked only by the regex, which accepts empty, so a blank CC is
            // kept.
            if (!IsEmailFormRegexMatch(container.DefaultSendEmailProfile.CctoEmail))
            {
                container.DefaultSendEmailProfile.CctoEmail = originalCompanySendEmailProfile.CctoEmail;
            }
        }

        private static bool LastCharIsWhitespace(string str)
        {
            return char.IsWhiteSpace(str[str.Length - 1]);
        }

        private static bool FirstCharIsWhitespace(string str)
        {
            return char.IsWhiteSpace(str[0]);
        }

        private static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }
        private bool IsEmailFormRegexMatch(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return true;
            }
            return Regex.IsMatch(email, @"^([a-zA-Z0-9_\-\.]+)@(([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,63}|[0-9]{1,3})$", RegexOptions.IgnoreCase);
        }
    }
}
