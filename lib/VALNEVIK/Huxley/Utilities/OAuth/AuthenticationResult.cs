using AR.Common.oAuth;

namespace VALNEVIK.Huxley.Utilities.OAuth
{
    /// <summary>What signing in to an online service gave: a token, or the reason it failed.</summary>
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
        }

        public AuthenticationResult(IAccessToken token)
        {
            Token = token;
        }

        public AuthenticationResult(OAuthErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public IAccessToken Token { get; }

        public OAuthErrorCode ErrorCode { get; } = OAuthErrorCode.None;
    }
}
