// Stand-in for the online identity provider (browser sign-in service), which can't be reached here.
// In place of the browser's sign-in page it asks for the user's name in a small dialog (the login
// hint filled in), signs in whoever gives a name (an empty one is refused) and issues a token through
// OnlineServerFolder, which the other online stand-ins accept; Logout and EndSession end the session.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.Utilities.OAuth;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Utilities
{
    public class IdamClient : IIdamClient
    {
        private Form _pending;
        private ITokenInfo _session;

        public static IdamClient Instance { get; } = new IdamClient();

        /// <summary>The user still signed in when no other name is hinted; else the name the user gives, null when none.</summary>
        public string Login(bool interactive, string loginHint)
        {
            var user = OnlineServerFolder.UserOf(_session?.AccessToken.SessionToken);
            if (user != null && (string.IsNullOrEmpty(loginHint) || string.Equals(user, loginHint, StringComparison.OrdinalIgnoreCase)))
            {
                return user;
            }
            var token = interactive ? OnlineServerFolder.SignIn(AskName(loginHint)) : null;
            if (token == null)
            {
                return null;
            }
            EndSession();
            _session = new OnlineTokenInfo(OnlineServerFolder.UserOf(token), token);
            return _session.UserId;
        }

        public Task<string> LoginAsync(bool interactive, string loginHint, CancellationToken cancellationToken)
        {
            return Task.FromResult(Login(interactive, loginHint));
        }

        /// <summary>The tokens of the session, while the session lasts.</summary>
        public ITokenInfo GetTokenInfo()
        {
            return OnlineServerFolder.Accepts(_session?.AccessToken.SessionToken) ? _session : null;
        }

        public void Logout(bool revokeWebSession, string source)
        {
            EndSession();
        }

        public void ClearUserTokensExcept(string userId)
        {
            if (_session != null && _session.UserId != userId)
            {
                EndSession();
            }
        }

        public void EndSession()
        {
            OnlineServerFolder.SignOut(_session?.AccessToken.SessionToken);
            _session = null;
        }

        public void CancelPendingLogin()
        {
            _pending?.Close();
        }

        /// <summary>The sign-in page: the name typed in, or null when the user cancels.</summary>
        private string AskName(string loginHint)
        {
            using (var form = new Form { Name = "OnlineSignIn", Text = "Sign in online", Width = 360, Height = 150, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
            {
                var name = new TextBox { Name = "UserName", Text = loginHint, Left = 12, Top = 30, Width = 320 };
                var ok = new Button { Text = "Sign In", DialogResult = DialogResult.OK, Left = 176, Top = 64 };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 257, Top = 64 };
                form.Controls.AddRange(new Control[] { new Label { Text = "User name:", Left = 12, Top = 10, AutoSize = true }, name, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                _pending = form;
                var answer = form.ShowDialog();
                _pending = null;
                return answer == DialogResult.OK ? name.Text : null;
            }
        }
    }
}
