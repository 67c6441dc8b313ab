// Stand-in for the online sign-in's cache of company file sign-ins. The sign-in stand-in (IdamClient)
// keeps its one session itself, so the cache never holds anything and clearing it has nothing to drop.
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
