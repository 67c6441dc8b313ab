namespace AR.Common.Database
{
    /// <summary>A company file on disk, reached through a connection.</summary>
    public class DbFileWrapper
    {
        private readonly string _companyFilePath;

        public DbFileWrapper(string companyFilePath)
        {
            _companyFilePath = companyFilePath;
        }

        public DbFileConnection GetDbConnection()
        {
            return new DbFileConnection(_companyFilePath);
        }
    }
}
