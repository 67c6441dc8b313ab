using System.Threading;
using System.Threading.Tasks;

namespace AR.Common.oAuth
{
    /// <summary>The client of the identity provider that signs users in through the browser.</summary>
    public interface IIdamClient
    {
        /// <summary>Signs in and returns the signed-in user's name, or null when nobody signed in.</summary>
        string Login(bool interactive, string loginHint);
        Task<string> LoginAsync(bool interactive, string loginHint, CancellationToken cancellationToken);
        void Logout(bool revokeWebSession, string source);
        ITokenInfo GetTokenInfo();
        void ClearUserTokensExcept(string userId);
        void EndSession();
        void CancelPendingLogin();
    }
}
