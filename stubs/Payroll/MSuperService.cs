// Working replacement of the online super payment service (the superannuation clearing house),
// which can't be had here: it keeps each batch of superannuation payments sent to it, the code
// that authorises it and its status, in its folder of this machine (OnlineServerFolder.For("MSuper"),
// batches.json), and answers from them. It takes only tokens the sign-in stand-in issued. Signing
// up a file and agreeing to its terms is done on the service's web page (the pay super settings),
// which can't be had: treated as a sign-in, its stand-in (SignUp, opened through
// stubs/Online/WebAppPages.cs) signs the file up and agrees to the terms for the user signed in
// online, kept in registrations.json, and the file's registration and agreement are answered from
// that (no verification code is asked for its bank account).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services
{
    public class MSuperService
    {
        public MSuperService(string serviceUrl, Version clientVersion)
        {
        }

        public string AuthenticationToken { get; set; }

        public Guid? CdfId { get; set; }

        /// <summary>A batch as the service keeps it: the file that sent it, its payments, the code sent to authorise it and its status.</summary>
        public class Batch
        {
            public Guid BatchPaymentId { get; set; }
            public Guid? CdfId { get; set; }
            public string EventId { get; set; }
            public DateTime DateOccurred { get; set; }
            public string SentBy { get; set; }
            public List<BatchLine> Lines { get; set; } = new List<BatchLine>();
            public string AuthorisationCode { get; set; }
            public BatchPaymentStatus Status { get; set; }
        }

        public class BatchLine
        {
            public int EmployeePaymentEventId { get; set; }
            public int? SuperannuationFundId { get; set; }
            public decimal Amount { get; set; }
        }

        /// <summary>A file signed up on the pay super settings page: by whom, and whether its terms are agreed to.</summary>
        public class Registration
        {
            public Guid? CdfId { get; set; }
            public string SignedUpBy { get; set; }
            public bool IsAgreementApproved { get; set; }
        }

        /// <summary>The pay super settings page's sign-up: the file is signed up (once) and agrees to the terms as the token's user; a token not issued signs up nothing.</summary>
        public static bool SignUp(string authToken, Guid? cdfId)
        {
            var user = OnlineServerFolder.UserOf(authToken);
            var registrations = Registrations();
            if (user != null && !registrations.Any(r => r.CdfId == cdfId))
            {
                registrations.Add(new Registration { CdfId = cdfId, SignedUpBy = user, IsAgreementApproved = true });
                System.IO.File.WriteAllText(RegistrationsFile, JsonConvert.SerializeObject(registrations, Formatting.Indented));
            }
            return user != null;
        }

        /// <summary>The files signed up.</summary>
        public static List<Registration> Registrations() => System.IO.File.Exists(RegistrationsFile) ? JsonConvert.DeserializeObject<List<Registration>>(System.IO.File.ReadAllText(RegistrationsFile)) : new List<Registration>();

        public bool GetIsAgreementApproved() => Registrations().Any(r => r.CdfId == CdfId && r.IsAgreementApproved);

        public LiveSuperServiceRegisterStatus GetRegistrationStatus() => Registrations().Any(r => r.CdfId == CdfId) ? LiveSuperServiceRegisterStatus.Registered : LiveSuperServiceRegisterStatus.NotRegistered;

        public VerifyBankAccountStatus VerifyBankAccount(string verificationCode)
        {
            SignedIn();
            throw new HuxleyMPoweredServicesException(ExceptionCodes.SU_VericationCodeNotRequested);
        }

        /// <summary>Keeps the payment as a new batch awaiting authorisation.</summary>
        public IBatchPaymentStatusProjection SubmitBatchPayment(IPaySuperannuationEvent paySuperannuationEvent)
        {
            var batches = Read();
            var batch = new Batch
            {
                BatchPaymentId = Guid.NewGuid(), CdfId = CdfId, EventId = paySuperannuationEvent.EventId, DateOccurred = paySuperannuationEvent.DateOccurred, SentBy = SignedIn(),
                Lines = paySuperannuationEvent.Lines.Select(l => new BatchLine { EmployeePaymentEventId = l.EmployeePaymentEventId, SuperannuationFundId = l.SuperannuationFundId, Amount = l.Amount.Value }).ToList(),
                Status = Status(1, "Awaiting authorisation", false),
            };
            batches.Add(batch);
            Write(batches);
            return new StatusProjection { BatchPaymentId = batch.BatchPaymentId, Status = batch.Status };
        }

        public IBatchPaymentStatusProjection GetBatchPaymentStatus(Guid batchPaymentId)
        {
            return new StatusProjection { BatchPaymentId = batchPaymentId, Status = Find(Read(), batchPaymentId).Status };
        }

        /// <summary>Without a code, sends a new code to the user (kept with the batch); with the code sent, authorises the batch; another code is refused (error 40013) and the code sent still holds.</summary>
        public BatchPaymentStatus AuthoriseBatchPayment(Guid batchPaymentId, string authorisationCode)
        {
            var batches = Read();
            var batch = Find(batches, batchPaymentId);
            if (batch.Status.IsPendingAuthorisation)
            {
                if (string.IsNullOrEmpty(authorisationCode))
                {
                    batch.AuthorisationCode = new Random().Next(100000, 1000000).ToString();
                }
                else if (authorisationCode != batch.AuthorisationCode)
                {
                    throw new HuxleyMPoweredServicesException(ExceptionCodes.MSuperInvalidAuthorisationCode);
                }
                else
                {
                    batch.Status = Status(3, "Authorised", true);
                    batch.AuthorisationCode = null;
                }
                Write(batches);
            }
            return batch.Status;
        }

        /// <summary>What the service finds wrong with a batch: a payment to no fund, or of nothing.</summary>
        public IEnumerable<IValidationResult> GetBatchValidationResults(Guid batchPaymentId)
        {
            var batch = Find(Read(), batchPaymentId);
            return batch.Lines.Where(l => l.SuperannuationFundId == null || l.Amount <= 0)
                .Select(l => (IValidationResult)new ValidationResult(Severity.Error, "Lines", l.SuperannuationFundId == null ? "A payment names no superannuation fund." : "A payment is of no amount.")).ToList();
        }

        /// <summary>The batch of this file, to a signed-in user.</summary>
        private Batch Find(List<Batch> batches, Guid batchPaymentId)
        {
            SignedIn();
            return batches.FirstOrDefault(b => b.BatchPaymentId == batchPaymentId && b.CdfId == CdfId) ?? throw new HuxleyMPoweredServicesException(ExceptionCodes.NoResponseFromMpoweredServicesResponse);
        }

        private string SignedIn()
        {
            return OnlineServerFolder.UserOf(AuthenticationToken) ?? throw new HuxleyMPoweredServicesException(ExceptionCodes.MSuperAuthenticationTokenMissing);
        }

        private static BatchPaymentStatus Status(int code, string description, bool isComplete) => new BatchPaymentStatus { Code = code, Description = description, IsComplete = isComplete };

        private static string File => Path.Combine(OnlineServerFolder.For("MSuper"), "batches.json");

        private static string RegistrationsFile => Path.Combine(OnlineServerFolder.For("MSuper"), "registrations.json");

        private static List<Batch> Read() => System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<List<Batch>>(System.IO.File.ReadAllText(File)) : new List<Batch>();

        private static void Write(List<Batch> batches) => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(batches, Formatting.Indented));

        private class StatusProjection : IBatchPaymentStatusProjection
        {
            public Guid BatchPaymentId { get; set; }
            public BatchPaymentStatus Status { get; set; }
        }
    }
}
