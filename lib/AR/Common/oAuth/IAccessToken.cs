namespace AR.Common.oAuth
{
    public interface IAccessToken
    {
        string SessionToken { get; }
    }
}
