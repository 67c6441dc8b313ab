// Working replacement of the tax office's single touch payroll reporting server, which can't be
// had here: it keeps the pay events lodged and the declarations made in its folder of this machine
// (OnlineServerFolder.For("Stp"), lodgements.json and declarations.json) and answers a pay run's
// status from them. It takes only tokens the sign-in stand-in issued. Signing a file up for reporting
// is done on the service's payroll reporting portal (its own web page), which can't be had: treated as
// a sign-in, its stand-in (SignUp) registers the file for the user signed in online, kept in
// registrations.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Services.Entities
{
    public static class SingleTouchPayrollReportingServer
    {
        /// <summary>A pay event as lodged: the file and pay run it came from, who lodged it and when.</summary>
        public class Lodgement
        {
            public Guid DataFileId { get; set; }
            public Guid PayRunId { get; set; }
            public int PayEventId { get; set; }
            public int EmployeeId { get; set; }
            public DateTime PaymentDate { get; set; }
            public decimal Amount { get; set; }
            public string LodgedBy { get; set; }
            public DateTime Lodged { get; set; }
        }

        /// <summary>A pay run's declaration: who declared it, in which role, as which user and when.</summary>
        public class Declaration
        {
            public Guid PayRunId { get; set; }
            public string DeclarerName { get; set; }
            public string UserRole { get; set; }
            public string DeclaredBy { get; set; }
            public DateTime Declared { get; set; }
        }

        /// <summary>A file signed up for reporting on the payroll reporting portal: by whom and when.</summary>
        public class Registration
        {
            public Guid DataFileId { get; set; }
            public string RegisteredBy { get; set; }
            public DateTime Registered { get; set; }
        }

        /// <summary>The payroll reporting portal's sign-up: the file is registered (once) for the token's user; a token not issued registers nothing.</summary>
        public static bool SignUp(string authToken, Guid dataFileId)
        {
            var user = OnlineServerFolder.UserOf(authToken);
            var registrations = Read<Registration>("registrations.json");
            if (user != null && !registrations.Any(r => r.DataFileId == dataFileId))
            {
                registrations.Add(new Registration { DataFileId = dataFileId, RegisteredBy = user, Registered = DateTime.Now });
                Write("registrations.json", registrations);
            }
            return user != null;
        }

        /// <summary>The files signed up.</summary>
        public static List<Registration> Registrations() => Read<Registration>("registrations.json");

        /// <summary>Keeps each pay event not lodged before, as the token's user.</summary>
        public static void Lodge(string authToken, Guid dataFileId, IEnumerable<IEmployeePaymentEvent> payEvents)
        {
            var user = UserOf(authToken);
            var lodged = Read<Lodgement>("lodgements.json");
            foreach (var payEvent in payEvents.Where(e => !lodged.Any(l => l.DataFileId == dataFileId && l.PayEventId == e.Id)))
            {
                lodged.Add(new Lodgement { DataFileId = dataFileId, PayRunId = payEvent.PayRunId, PayEventId = payEvent.Id, EmployeeId = payEvent.EmployeeId, PaymentDate = payEvent.PaymentDate, Amount = payEvent.Amount, LodgedBy = user, Lodged = DateTime.Now });
            }
            Write("lodgements.json", lodged);
        }

        /// <summary>The server checks each employee once: one already lodged in the pay run is an error.</summary>
        public static List<IPayrunValidationError> ValidatePayEvent(string authToken, Guid payRunId, IEnumerable<int> employeeIds)
        {
            UserOf(authToken);
            var lodged = Read<Lodgement>("lodgements.json").Where(l => l.PayRunId == payRunId).Select(l => l.EmployeeId).ToList();
            return employeeIds.Where(lodged.Contains).Select(id => (IPayrunValidationError)new PayrunValidationError { EmployeeId = id, Message = "The employee's pay in this pay run is lodged already." }).ToList();
        }

        /// <summary>Records the declaration of a lodged pay run; a pay run with nothing lodged, or no declarer, is refused.</summary>
        public static List<IValidationResult> Declare(string authToken, Guid payRunId, string declarerName, string userRole)
        {
            var user = UserOf(authToken);
            if (string.IsNullOrWhiteSpace(declarerName))
            {
                return new List<IValidationResult> { new ValidationResult(Severity.Error, "DeclarerName", "The declarer's name is needed.") };
            }
            if (!Read<Lodgement>("lodgements.json").Any(l => l.PayRunId == payRunId))
            {
                return new List<IValidationResult> { new ValidationResult(Severity.Error, "PayRunId", "Nothing of this pay run is lodged.") };
            }
            var declarations = Read<Declaration>("declarations.json");
            declarations.Add(new Declaration { PayRunId = payRunId, DeclarerName = declarerName, UserRole = userRole, DeclaredBy = user, Declared = DateTime.Now });
            Write("declarations.json", declarations);
            return new List<IValidationResult>();
        }

        /// <summary>Accepted once declared, Sent once lodged, else not reported.</summary>
        public static StpPayRunStatus GetPayRunStatus(string authToken, Guid payRunId)
        {
            UserOf(authToken);
            if (Read<Declaration>("declarations.json").Any(d => d.PayRunId == payRunId))
            {
                return StpPayRunStatus.Accepted;
            }
            return Read<Lodgement>("lodgements.json").Any(l => l.PayRunId == payRunId) ? StpPayRunStatus.Sent : StpPayRunStatus.NotReported;
        }

        /// <summary>The server keeps no earlier business identifier to wait for, so it is ready for any signed-in user.</summary>
        public static bool IsPreviousBmsIdReady(string authToken)
        {
            return UserOf(authToken) != null;
        }

        /// <summary>The pay events lodged, to be read by the server's pay event status service.</summary>
        public static List<Lodgement> Lodgements() => Read<Lodgement>("lodgements.json");

        /// <summary>The declarations made.</summary>
        public static List<Declaration> Declarations() => Read<Declaration>("declarations.json");

        private static string UserOf(string authToken)
        {
            return OnlineServerFolder.UserOf(authToken) ?? throw new HuxleySingleTouchPayrollServiceException("Not lodged: the sign-in was not accepted.");
        }

        private static List<T> Read<T>(string name)
        {
            var file = Path.Combine(OnlineServerFolder.For("Stp"), name);
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(file)) : new List<T>();
        }

        private static void Write<T>(string name, List<T> items)
        {
            File.WriteAllText(Path.Combine(OnlineServerFolder.For("Stp"), name), JsonConvert.SerializeObject(items, Formatting.Indented));
        }

        private class PayrunValidationError : IPayrunValidationError
        {
            public int EmployeeId { get; set; }
            public string Message { get; set; }
        }
    }
}
