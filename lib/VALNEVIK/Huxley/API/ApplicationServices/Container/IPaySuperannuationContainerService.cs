/*
 * Checks and updates the super service registration status and returns it. It also verifies a bank
 * account and returns the verification result.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public interface IPaySuperannuationContainerService : IServiceBase
    {
        LiveSuperServiceRegisterStatus CheckAndUpdateLiveSuperRegistrationStatus();
        IVerifyBankAccount VerifyBankAccount(IVerifyBankAccount verifyBankAccount);
    }
}
