using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.BankFeeds.Import
{
    public interface IBankFeedImportService : IServiceBase
    {
        /// <summary>Adds the statement lines of a comma separated file to the account's bank feed.</summary>
        void Import(int accountId, string fileContent);
    }
}
