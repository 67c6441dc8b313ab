using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.EasyAdd
{
    /// <summary>Adds an account straight from the number and name typed into its lookup.</summary>
    public interface IEasyAddAccountService : IServiceBase
    {
        IAccount InsertNewAccount(string accountNumber, string accountName);
    }
}
