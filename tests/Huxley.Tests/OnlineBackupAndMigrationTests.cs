/*
 * Tests the online backup controller's name checks and its failure when the online service has no
 * such file. It also checks the results a multicurrency check gives before an older file is
 * uploaded. A recording alert stands in for message boxes so the test can count what was shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Migrator;
using VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore;
using VALNEVIK.Huxley.UI.Framework.Enums;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    [Collection("Company file")]
    public class OnlineBackupAndMigrationTests
    {
        /// <summary>
        /// Every IMessageBoxAlert overload goes through Record, which keeps the message and answers
        /// OK, so any prompt takes its OK path.
        /// </summary>
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            public DialogResult Show(MessageBoxAlertType type = MessageBoxAlertType.Information, string message = null, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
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
                return DialogResult.OK;
            }
        }

        [Fact]
        public void An_online_backup_takes_only_plain_names_and_fails_while_the_online_service_has_no_such_file()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new RecordingAlert();
                // The other two constructor arguments are left null for these checks.
                var backup = new OnlineBackupController(alert, null, null);
                backup.InitializeController(UIContextFactory.ForController(file.Context(), typeof(OnlineBackupController)), EntityInfo.Empty);

                // Per-character checks take the name so far and the next key. An empty name
                // refuses a space, '#' is refused, and at 35 characters a letter is refused while
                // character code 8 is still accepted.
                Assert.False(backup.IsBackupNameCharacterValid("", ' '));
                Assert.False(backup.IsBackupNameCharacterValid("Month end", '#'));
                Assert.False(backup.IsBackupNameCharacterValid(new string('a', 35), 'b'));
                Assert.True(backup.IsBackupNameCharacterValid(new string('a', 35), (char)8));
                Assert.True(backup.IsBackupNameValid("Month_end-2026"));
                Assert.False(backup.IsBackupNameValid("Month end #1"));
                // Exactly one message is shown across all the checks above.
                Assert.Single(alert.Messages);

                // Uses Add mode with the name Month end, the open file's id, a new Guid and 1d.
                var info = new EntityInfo(null, null, EditMode.Add, null, null, null, null, null, "Month end", file.Presenter.ActiveCompanyFile.Id, Guid.NewGuid(), 1d);
                // ThrowsAny accepts any exception type, so only the message text is pinned; the
                // controller must also leave its status as Failed.
                Assert.Contains("no company file", Assert.ThrowsAny<Exception>(() => backup.PerformAction(info, null)).Message);
                Assert.Equal(BackupRestoreResult.Failed, backup.BackupStatus);
            }
        }

        [Fact]
        public void A_failed_multicurrency_check_gives_the_reason_an_older_file_cannot_be_uploaded()
        {
            Assert.True(MulticurrencyFileValidationResult.Success.CanUpload);
            Assert.Equal(CheckFailReason.MultiCurrencyMigrationDisabled, MulticurrencyFileValidationResult.MulticurrencyDisabled.CheckFailReason);
            // The first flag of ScanFailure alone gives UnsupportedFeatures; both flags together
            // with codes give the combined reason.
            Assert.Equal(CheckFailReason.UnsupportedFeatures, MulticurrencyFileValidationResult.ScanFailure(true, false).CheckFailReason);
            var both = MulticurrencyFileValidationResult.ScanFailure(true, true, "aud,nzd");
            Assert.Equal(CheckFailReason.MismatchedCurrencyCodesAndUnsupportedFeatures, both.CheckFailReason);
            // The codes are kept upper-cased, so aud,nzd is read back as AUD,NZD.
            Assert.Equal("AUD,NZD", both.MismatchedCurrencyCodes);
            // Passing only the second flag, with the first false, is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => MulticurrencyFileValidationResult.ScanFailure(false, true));
        }
    }
}
