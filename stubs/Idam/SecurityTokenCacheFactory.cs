// Stand-in for the online sign-in's security token caches. No online service issues tokens here,
// so there are none to start afresh.
namespace VALNEVIK.Huxley.ServiceModel.TokenCache
{
    public static class SecurityTokenCacheFactory
    {
        public static void ReinitialiseTokenCaches()
        {
        }
    }
}
