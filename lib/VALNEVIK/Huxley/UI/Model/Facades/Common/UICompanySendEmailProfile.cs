/*
 * Wraps the company's e-mail sender profile for the preferences screen. Each property reads and
 * writes straight through to the wrapped profile and reports the change under its own name.
 * Validate runs the local rules once and returns every problem together as a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>The sender details of the company's e-mails on the preferences screen.</summary>
    public class UICompanySendEmailProfile : UIObject<ICompanySendEmailProfile>, IUICompanySendEmailProfile
    {
        public UICompanySendEmailProfile()
        {
        }

        public UICompanySendEmailProfile(ICompanySendEmailProfile profile) : base(profile)
        {
        }

        public string FromName
        {
            get { return BusinessObject.FromName; }
            set
            {
                BusinessObject.FromName = value;
                OnPropertyChanged(nameof(FromName));
            }
        }

        public string ReplyToEmail
        {
            get { return BusinessObject.ReplyToEmail; }
            set
            {
                BusinessObject.ReplyToEmail = value;
                OnPropertyChanged(nameof(ReplyToEmail));
            }
        }

        public string CctoEmail
        {
            get { return BusinessObject.CctoEmail; }
            set
            {
                BusinessObject.CctoEmail = value;
                OnPropertyChanged(nameof(CctoEmail));
            }
        }

        public ContentDelivery SendEmailOption
        {
            get { return BusinessObject.SendEmailOption; }
            set
            {
                BusinessObject.SendEmailOption = value;
                OnPropertyChanged(nameof(SendEmailOption));
            }
        }

        /// <summary>
        /// ValidationResultsLocal yields lazily; ToList runs all three checks now, so the caller
        /// holds a fixed list rather than a query that re-reads the fields.
        /// </summary>
        public IList<IUIValidationResult> Validate()
        {
            return ValidationResultsLocal().ToList();
        }

        /// <summary>A sender name and a reply address are needed; the addresses must be e-mail addresses.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            if (string.IsNullOrWhiteSpace(FromName))
            {
                yield return new UIValidationResult(this, nameof(FromName), Severity.Error, "Enter the name your e-mails are sent from.", 0);
            }
            // IsEmailAddress is false for null or blank, so this one rule also makes the reply
            // address required.
            if (!IsEmailAddress(ReplyToEmail))
            {
                yield return new UIValidationResult(this, nameof(ReplyToEmail), Severity.Error, "Enter a valid reply-to e-mail address.", 0);
            }
            // The copy address is optional: null or empty skips the check. A value of only spaces
            // is not empty, though, so it reaches IsEmailAddress and fails.
            if (!string.IsNullOrEmpty(CctoEmail) && !IsEmailAddress(CctoEmail))
            {
                yield return new UIValidationResult(this, nameof(CctoEmail), Severity.Error, "Enter a valid e-mail address to send copies to.", 0);
            }
        }

        private static bool IsEmailAddress(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
