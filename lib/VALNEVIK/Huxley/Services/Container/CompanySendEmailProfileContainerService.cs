/*
 * Returns the company's default send e-mail profile, read from the company settings record in the
 * database given at construction. Each call reads the settings again, so nothing is cached between
 * calls.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Container
{
    /// <summary>The send e-mail profile the company file's settings name as its default.</summary>
    public class CompanySendEmailProfileContainerService : ICompanySendEmailProfileContainerService
    {
        private readonly CompanyFileDatabase _database;

        public CompanySendEmailProfileContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public ICompanySendEmailProfile GetCompanyDefaultSendEmailProfile()
        {
            return _database.Single<CompanySettings>().DefaultSendEmailProfile;
        }
    }
}
