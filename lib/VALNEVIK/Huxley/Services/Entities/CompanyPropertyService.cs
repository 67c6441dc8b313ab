/*
 * Finds company properties by name through the StoreService base and writes them back through
 * UpdateItem.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company file's named settings; one unset is not there (null).</summary>
    public class CompanyPropertyService : StoreService<ICompanyPropertyBool, CompanyProperty>, ICompanyPropertyService
    {
        public CompanyPropertyService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// The enum member's name is the key, so renaming a KnownCompanyProperty member changes
        /// which record it finds; matching is exact and case-sensitive.
        /// </summary>
        public ICompanyPropertyBool GetProperty(KnownCompanyProperty property) => GetPropertyByName(property.ToString());

        public ICompanyPropertyBool GetPropertyByName(string name) => Database.Copy(Records.FirstOrDefault(p => p.Name == name));

        public void UpdateProperty(ICompanyPropertyBool property) => UpdateItem(property);
    }
}
