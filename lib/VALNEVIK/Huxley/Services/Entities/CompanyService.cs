/*
 * Serves the company's details from the CompanySettings record and requires a company name when
 * they are checked.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The company's information, kept in the file's one settings record.</summary>
    public class CompanyService : StoreService<ICompany, CompanySettings>, ICompanyService
    {
        public CompanyService(CompanyFileDatabase database) : base(database)
        {
            // The result of Single is discarded; the call runs at construction, before any other
            // member is used.
            database.Single<CompanySettings>();
        }

        public ICompany GetCompany()
        {
            return Database.Copy(Database.Single<CompanySettings>());
        }

        /// <summary>
        /// Uses the base lookup by id, whereas GetCompany ignores ids and reads the single settings
        /// record.
        /// </summary>
        public ICompany GetCompanyById(int id)
        {
            return GetItemById(id);
        }

        protected override IEnumerable<IValidationResult> Validate(ICompany item)
        {
            if (string.IsNullOrWhiteSpace(item.CompanyName))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICompany.CompanyName), "A company name is required.");
            }
        }
    }
}
