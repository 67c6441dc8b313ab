using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation
{
    /// <summary>Allows for IDAM (IDaaS) authentication within Huxley.</summary>
    public interface IIdamAuthenticator
    {
        /// <summary>Initiates login with Identity Provider directly (there is no cancellation token - this is a blocking call).</summary>
        /// <param name="companyFileInfo">The company file information we are attempting to log into.</param>
        /// <returns>True if this was successful.</returns>
        bool LogIn(CompanyFileInformation companyFileInfo);

        /// <summary>Initiates login with Identity Provider directly (this is an asynchronous call).</summary>
        /// <param name="companyFileInfo">The company file information we are attempting to log into.</param>
        /// <param name="cancellationToken">The cancellation token to use for this operation.</param>
        /// <returns>True if this was successful.</returns>
        Task<bool> LogInAsync(CompanyFileInformation companyFileInfo, CancellationToken cancellationToken = default);

        /// <summary>
        /// Given a username lookups the token in idam and gets the token ID for that user.
        /// </summary>
        /// <returns>The token id / token info for the user.</returns>
        string GetTokenInfo(string username);

        /// <summary>
        /// Logs the user in via the identity provider using external services and returns the authentication token.
        /// </summary>
        /// <param name="companyFileInfo">The company file..</param>
        /// <returns>the authentication token or null on failure.</returns>
        string LogInAndGetAuthToken(CompanyFileInformation companyFileInfo);

        /// <summary>Performs a silent re-authentication to idam via the default browser.</summary>
        /// <param name="loginHint">The login hint to use.</param>
        /// <returns>True if the re-authentication was successful.</returns>
        bool ReAuthenticate(string loginHint = null);

        /// <summary>End the current session and nullify the JWT.</summary>
        void EndSession();

        /// <summary>If login is blocked, will cancel waiting for a response.</summary>
        void CancelPendingLogin();
    }
}
