using System;
using VALNEVIK.Huxley.Services.Core;

namespace AR.Common.Database
{
    /// <summary>Opening reads the company file, so a file that is not a company file fails to open.</summary>
    public class DbFileConnection : IDisposable
    {
        private readonly string _companyFilePath;

        public DbFileConnection(string companyFilePath)
        {
            _companyFilePath = companyFilePath;
        }

        public CompanyFileDatabase Database { get; private set; }

        public void Open()
        {
            Database = CompanyFileDatabase.Open(_companyFilePath);
        }

        public void Dispose()
        {
            Database = null;
        }
    }
}
