// Stand-in for the online sign-in's security token caches. The sign-in stand-in keeps its tokens in
// OnlineServerFolder, not in these caches, so there are none to start afresh.
namespace VALNEVIK.Huxley.ServiceModel.TokenCache
{
    public static class SecurityTokenCacheFactory
    {
        public static void ReinitialiseTokenCaches()
        {
        }
    }
}
