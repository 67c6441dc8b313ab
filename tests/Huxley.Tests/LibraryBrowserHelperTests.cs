/*
 * Checks how LibraryBrowserHelper.ShowEntitlementAlert turns a company file's subscription state
 * and the user's answer to an alert into a DialogResultStatus. A fake alert stands in for the
 * message box. It records every message shown and returns a preset answer. Each case sets the
 * role, entitlement status and days from the grace period, fixes the answer, and asserts the
 * status returned and, where it matters, the text shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.UI.Controllers.Library;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class LibraryBrowserHelperTests
    {
        /// <summary>
        /// Fake IMessageBoxAlert whose every Show overload goes through Record, so no dialog
        /// appears whichever overload the helper calls.
        /// </summary>
        private sealed class AnsweringAlert : IMessageBoxAlert
        {
            /// <summary>
            /// Messages in the order they were shown; an empty list proves that no alert was
            /// raised.
            /// </summary>
            public List<string> Messages { get; } = new List<string>();
            /// <summary>
            /// Returned from every call, so it must be set before the helper runs.
            /// </summary>
            public DialogResult Answer { get; set; }

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return Answer;
            }
        }

        /// <summary>
        /// Builds subscription info from the role, status and days, then calls the helper with no
        /// owner and a fresh file id. Pass an alert only when the test must inspect its messages
        /// afterwards; otherwise a throwaway one is made.
        /// </summary>
        private static DialogResultStatus Alert(SubscriptionUserRole role, EntitlementStatus status, int days, DialogResult answer, AnsweringAlert alert = null)
        {
            alert = alert ?? new AnsweringAlert();
            alert.Answer = answer;
            var info = new CompanyFileSubscriptionInfo { UserRole = role, EntitlementStatus = status, DaysFromGracePeriod = days };
            return LibraryBrowserHelper.ShowEntitlementAlert(null, Guid.NewGuid(), info, alert);
        }

        [Fact]
        public void The_subscription_alert_maps_each_answer_to_whether_and_how_the_online_file_opens()
        {
            var admin = SubscriptionUserRole.Admin;
            var nonAdmin = new AnsweringAlert();
            Assert.Equal(DialogResultStatus.Subscribe, Alert(admin, EntitlementStatus.Expired, 0, DialogResult.Yes));
            // A CloudAdministrator who answers No to an expired subscription still gets read-only
            // access, and the message shown is the expired-subscription text.
            Assert.Equal(DialogResultStatus.ExpiredOpenReadOnly, Alert(SubscriptionUserRole.CloudAdministrator, EntitlementStatus.Expired, 0, DialogResult.No, nonAdmin));
            Assert.Equal(Languages.LibraryBrowser_EntitlementStatusExpiredAlert, nonAdmin.Messages[0]);
            Assert.Equal(DialogResultStatus.Error, Alert(admin, EntitlementStatus.Expired, 0, DialogResult.Cancel));

            var grace = new AnsweringAlert();
            // In arrears with 0 days left, OK means remind me later, and the day count is written
            // into the message, here as "0 days".
            Assert.Equal(DialogResultStatus.RemindMeLater, Alert(admin, EntitlementStatus.InArrears, 0, DialogResult.OK, grace));
            Assert.Contains("0 days", grace.Messages[0]);
            Assert.Equal(DialogResultStatus.Open, Alert(admin, EntitlementStatus.InDefaulted, 3, DialogResult.Cancel));
            // With -1 days, Yes gives Update rather than Subscribe, while Cancel still gives
            // Error.
            Assert.Equal(DialogResultStatus.Update, Alert(admin, EntitlementStatus.InArrears, -1, DialogResult.Yes));
            Assert.Equal(DialogResultStatus.Error, Alert(admin, EntitlementStatus.InArrears, -1, DialogResult.Cancel));

            // A cancelled subscription opens read-only on OK and is an error on Cancel.
            Assert.Equal(DialogResultStatus.ExpiredOpenReadOnly, Alert(admin, EntitlementStatus.Cancelled, 0, DialogResult.OK));
            Assert.Equal(DialogResultStatus.Error, Alert(admin, EntitlementStatus.Cancelled, 0, DialogResult.Cancel));

            var active = new AnsweringAlert();
            // An active subscription opens without showing any alert, so the preset answer is
            // never used.
            Assert.Equal(DialogResultStatus.Open, Alert(admin, EntitlementStatus.Active, 0, DialogResult.Cancel, active));
            Assert.Empty(active.Messages);
        }
    }
}
