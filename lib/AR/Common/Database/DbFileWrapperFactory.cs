/*
 * Wraps the company file at the given path in a new DbFileWrapper on each call.
 */
namespace AR.Common.Database
{
    public static class DbFileWrapperFactory
    {
        public static DbFileWrapper CreateDbFileWrapper(bool sqlExpressAllowed, string companyFilePath)
        {
            return new DbFileWrapper(companyFilePath);
        }
    }
}
