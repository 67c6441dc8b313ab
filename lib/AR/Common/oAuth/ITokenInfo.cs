namespace AR.Common.oAuth
{
    /// <summary>The tokens the identity provider issued to one signed-in user.</summary>
    public interface ITokenInfo
    {
        string UserId { get; }
        IAccessToken AccessToken { get; }
    }
}
