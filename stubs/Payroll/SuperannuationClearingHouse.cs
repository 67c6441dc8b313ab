// Stand-in for the superannuation clearing house (paying super funds, bank account verification),
// which can't be reached here: every request fails as the service being unavailable.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SuperannuationClearingHouse : IPaySuperannuationContainerService
    {
        public SuperannuationClearingHouse(CompanyFileDatabase database)
        {
        }

        public IVerifyBankAccount VerifyBankAccount(IVerifyBankAccount verifyBankAccount)
        {
            throw new HuxleyApplicationException(ExceptionCodes.SU_ServiceUnavailable, "The superannuation clearing house cannot be reached.");
        }
    }
}
