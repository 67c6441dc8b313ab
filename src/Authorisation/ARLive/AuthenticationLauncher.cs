/*
 * Gets a usable OAuth result for one configured resource by trying three sources in order: the
 * result held by the result provider, a refresh of that result's token, and then an interactive
 * login dialog. Each success is written back to the provider under the same resource key. The
 * provider entry is cleared before the dialog is shown. The OAuth client is built lazily from the
 * settings unless one was injected.
 */
using System;
using AR.Common.oAuth;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Interfaces.Command;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    /// <summary>
    /// Provides support for authenticating a user with the ARLive cloud.
    /// </summary>
    public class AuthenticationLauncher : IAuthenticationLauncher 
    {
        #region Properties

        /// <summary>
        /// Bank feed resources get a separate dialog; every other resource uses the generic OAuth
        /// dialog.
        /// </summary>
        internal UIViewType AuthenticationForm
        {
            get
            {
                return _oAuthSettings.Resource == OAuthResource.BankFeed
                    ? UIViewType.MSuperAuthenticationViewDialog
                    : UIViewType.OAuthAuthenticationViewDialog;
            }
        }

        #endregion

        #region Private Fields

        private readonly IUIViewPresenter _presenter;
        private readonly IOAuthResultProvider _context;
        private readonly IOAuthSettings _oAuthSettings;
        private IValnevikOAuthClient _valnevikOAuthClient;

        #endregion

        #region Construction

        internal AuthenticationLauncher(
            IOAuthResultProvider context,
            IUIViewPresenter presenter,
            IOAuthSettings oAuthSettings,
            IValnevikOAuthClient oAuthClient)
        {
            // Only the result provider is checked here; a null client is replaced by one built on
            // the first refresh.
            if (context == null)
            {
                throw new ArgumentNullException("context", "Must supply IOAuthResultProvider.");
            }

            _presenter = presenter;
            _context = context;
            _oAuthSettings = oAuthSettings;
            _valnevikOAuthClient = oAuthClient;
        }

        public AuthenticationLauncher(
            IOAuthResultProvider context,
            IUIViewPresenter presenter,
            IOAuthSettings oAuthSettings)
            : this(context, presenter, oAuthSettings, null)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs authentication of a user with the ARLive cloud.
        /// </summary>
        public AuthenticationResult Authenticate()
        {
            var authResult = _context.GetOAuthResult(_oAuthSettings.Resource);

            if (CanUseExistingToken(authResult, _oAuthSettings.TokenExpiryThresholdSeconds))
            {
                return authResult;
            }            
            
            // A refresh is tried only when a result exists and its token carries a non-blank
            // refresh token; a failed refresh falls through to the dialog.
            if (authResult != null && CanRefreshToken(authResult.Token))
            {
                var refreshedResult = RefreshToken(authResult.Token);
                if (refreshedResult.ErrorCode == OAuthErrorCode.None)
                {
                    _context.SetOAuthResult(_oAuthSettings.Resource, refreshedResult);
                    return refreshedResult;
                }
            }

            // Clearing first means the provider ends up empty if the dialog returns anything other
            // than an AuthenticationResult, because the "as" cast then yields null and nothing is
            // stored.
            _context.SetOAuthResult(_oAuthSettings.Resource, null);
            authResult = _presenter.ShowUIViewDialog(AuthenticationForm, new EntityInfo(null, null, _oAuthSettings)) as AuthenticationResult;
            if (authResult != null)
            {
                _context.SetOAuthResult(_oAuthSettings.Resource, authResult);
            }

            return authResult;
        }

        internal AuthenticationResult RefreshToken(IAccessToken token)
        {
            try
            {
                return new AuthenticationResult(GetValnevikOAuthClient().RefreshToken(token));
            }
            catch (AR.Common.oAuth.OAuthException e)
            {
                // OAuth failures come back as a result that carries the error code instead of an
                // exception; Authenticate treats any code other than None as a failed refresh.
                return new AuthenticationResult(e.ErrorCode);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// tokenValidityTimeSeconds is the minimum remaining lifetime a token must still have. A
        /// null or failed result, a missing or blank session token, or HasExpired rejects the token
        /// before the lifetime check runs.
        /// </summary>
        internal static bool CanUseExistingToken(AuthenticationResult authResult, int tokenValidityTimeSeconds)
        {
            if (authResult == null || authResult.ErrorCode != OAuthErrorCode.None)
            {
                return false;
            }

            var token = authResult.Token;
            if (token == null || string.IsNullOrWhiteSpace(token.SessionToken) || token.HasExpired)
            {
                return false;
            }

            // Example: with a threshold of 300 and a token expiring 120 seconds from now, 120 is
            // less than 300, so the token is rejected even though HasExpired is false.
            var isValid = (token.ExpiryUtc - DateTime.UtcNow).TotalSeconds >= tokenValidityTimeSeconds;
            if (!isValid)
            {
                return false;
            }

            return true;
        }

        internal static bool CanRefreshToken(IAccessToken token)
        {
            return token != null && !string.IsNullOrWhiteSpace(token.RefreshToken);
        }

        internal IValnevikOAuthClient GetValnevikOAuthClient()
        {
            // The client is created once and then reused; a client passed to the internal
            // constructor takes precedence.
            return _valnevikOAuthClient ?? (_valnevikOAuthClient = new ValnevikOAuthClient(_oAuthSettings.BaseUrl, _oAuthSettings.ClientId, _oAuthSettings.ClientSecret, _oAuthSettings.Scope));
        }

        #endregion

    }
}
