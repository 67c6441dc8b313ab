// Stand-in for the online identity provider (browser sign-in service), which can't be reached here.
// It has no users, so every sign-in ends with nobody signed in and no tokens are ever issued.
using System.Threading;
using System.Threading.Tasks;
using AR.Common.oAuth;

namespace VALNEVIK.Huxley.Utilities
{
    public class IdamClient : IIdamClient
    {
        public static IdamClient Instance { get; } = new IdamClient();

        public string Login(bool interactive, string loginHint)
        {
            return null;
        }

        public Task<string> LoginAsync(bool interactive, string loginHint, CancellationToken cancellationToken)
        {
            return Task.FromResult(Login(interactive, loginHint));
        }

        public ITokenInfo GetTokenInfo()
        {
            return null;
        }

        // With no session and no tokens, these have nothing to end or clear.
        public void Logout(bool revokeWebSession, string source)
        {
        }

        public void ClearUserTokensExcept(string userId)
        {
        }

        public void EndSession()
        {
        }

        public void CancelPendingLogin()
        {
        }
    }
}
