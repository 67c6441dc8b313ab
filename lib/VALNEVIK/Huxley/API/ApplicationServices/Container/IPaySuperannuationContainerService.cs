using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    /// <summary>The superannuation clearing house's services the pay superannuation screens use.</summary>
    public interface IPaySuperannuationContainerService : IServiceBase
    {
        IVerifyBankAccount VerifyBankAccount(IVerifyBankAccount verifyBankAccount);
    }
}
