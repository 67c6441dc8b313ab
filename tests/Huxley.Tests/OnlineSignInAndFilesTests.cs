using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Online;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>The online sign-in's stand-in and the online company files kept in a folder of this machine, reached from the program's start.</summary>
    [Collection("Company file")]
    public class OnlineSignInAndFilesTests
    {
        /// <summary>The answerer of the sign-in dialogs started last; the test's file stops it as it closes, so it answers no later test's dialog.</summary>
        internal static Timer Answering;

        /// <summary>
        /// Ends any online session and answers the next online sign-in dialogs as a user would: types the
        /// name given and presses Sign In (Cancel for no name). Answers the online folder, a fresh one for the test.
        /// </summary>
        public static string AnswerSignIn(string name, int times = 1)
        {
            SignOut();
            OnlineServerFolder.Path = Path.Combine(Path.GetTempPath(), "huxley-online-" + Guid.NewGuid().ToString("N"));
            var timer = Answering = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "OnlineSignIn" && f.Visible);
                if (form == null) return;
                form.Controls["UserName"].Text = name;
                ((Button)(name == null ? form.CancelButton : form.AcceptButton)).PerformClick();
                if (--times == 0) timer.Stop();
            };
            timer.Start();
            return OnlineServerFolder.Path;
        }

        /// <summary>Ends the online session, as signing out does.</summary>
        public static void SignOut()
        {
            IdamClient.Instance.EndSession();
            CloudContext.Current.CloudSignOut();
        }

        [Fact]
        public void Upload_from_the_file_menu_signs_in_online_and_stops_at_the_message_for_a_serial_number_not_activated()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var offline = Path.Combine(file.Folder, "Offline.hux");
                CompanyFileDatabase.Create(offline).Dispose();
                AnswerSignIn("alex@example.com");

                file.Window.UploadCompanyFile(offline);
                Assert.Equal("alex@example.com", IdamClient.Instance.GetTokenInfo().UserId);
                Assert.Equal(new[] { string.Format(Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_Offline, "") }, alert.Messages);
                Assert.Equal(file.Path, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).FilePath);
                SignOut();
            }
        }
    }
}
