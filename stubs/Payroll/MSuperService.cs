// Stands in for the online super payment service, which cannot be reached here: every call to it
// fails as an unanswered request would.
using System;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class MSuperService
    {
        public MSuperService(string serviceUrl, Version clientVersion)
        {
        }

        public string AuthenticationToken { get; set; }

        public Guid? CdfId { get; set; }

        public bool GetIsAgreementApproved() => throw Unreachable();

        public LiveSuperServiceRegisterStatus GetRegistrationStatus() => throw Unreachable();

        public VALNEVIK.Huxley.API.Projections.IBatchPaymentStatusProjection GetBatchPaymentStatus(Guid batchPaymentId) => throw Unreachable();

        public VALNEVIK.Huxley.API.MSuper.VerifyBankAccountStatus VerifyBankAccount(string verificationCode) => throw Unreachable();

        private static HuxleyMPoweredServicesException Unreachable() => new HuxleyMPoweredServicesException(ExceptionCodes.NoResponseFromMpoweredServicesResponse);
    }
}
