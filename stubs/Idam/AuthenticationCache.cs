// Stand-in for the online sign-in's cache of company file sign-ins. Nobody signs in online here
// (see IdamClient), so the cache never holds anything and clearing it has nothing to drop.
namespace VALNEVIK.Huxley.ServiceModel.TokenCache
{
    public class AuthenticationCache : IAuthenticationCache
    {
        public static IAuthenticationCache Instance { get; } = new AuthenticationCache();

        public void ClearCompanyFileCache()
        {
        }
    }
}
