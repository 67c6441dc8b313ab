/*
 * A session token, its refresh token, its UTC expiry and whether it has expired.
 */
namespace AR.Common.oAuth
{
    public interface IAccessToken
    {
        string SessionToken { get; }
        string RefreshToken { get; }
        System.DateTime ExpiryUtc { get; }
        bool HasExpired { get; }
    }
}
