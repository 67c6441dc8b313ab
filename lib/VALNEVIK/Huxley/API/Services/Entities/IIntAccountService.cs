using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>Accounts the program makes and removes itself.</summary>
    public interface IIntAccountService : IServiceBase
    {
        IAccount InsertCurrencyGainLossAccount();
        void DeleteCurrencyGainLossAccount(int accountId);
    }
}
