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

        public VALNEVIK.Huxley.API.Projections.IBatchPaymentStatusProjection SubmitBatchPayment(VALNEVIK.Huxley.API.Entities.PayrollAU.IPaySuperannuationEvent paySuperannuationEvent) => throw Unreachable();

        public VALNEVIK.Huxley.API.MSuper.BatchPaymentStatus AuthoriseBatchPayment(Guid batchPaymentId, string authorisationCode) => throw Unreachable();

        public System.Collections.Generic.IEnumerable<VALNEVIK.Huxley.API.Core.Validation.IValidationResult> GetBatchValidationResults(Guid batchPaymentId) => throw Unreachable();

        private static HuxleyMPoweredServicesException Unreachable() => new HuxleyMPoweredServicesException(ExceptionCodes.NoResponseFromMpoweredServicesResponse);
    }
}
