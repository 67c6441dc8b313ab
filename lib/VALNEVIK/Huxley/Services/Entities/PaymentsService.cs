/*
 * Offers, checks and builds bank files for electronic payments from an account.
 * GetBankFormatOptions offers the plain format only when the paying account has CreateBankFile
 * set, and the chosen option then goes to Validate. Validate is where a missing account or
 * incomplete direct entry details are reported, while CreateBankFile reads those details as they
 * stand. All three find the account through the same private lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Electronic payments: an account set to create bank files sends them in the plain direct
    /// entry text format (a header with the payer's direct entry details, a line for each payment
    /// cleared, a trailer with the count and total); the checks a payment must pass before that.
    /// </summary>
    public class PaymentsService : IPaymentsService
    {
        /// <summary>
        /// This is the only file format offered, and it always comes with a .txt extension.
        /// </summary>
        public const string PlainFormatName = "Plain direct entry text";
        private readonly CompanyFileDatabase _database;

        public PaymentsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IBankFileFormatOptions> GetBankFormatOptions(ICashPaymentEvent payment)
        {
            var account = Account(payment);
            // Returns an empty array, not null, when the account is missing or not set to make
            // files, so callers can enumerate the result directly.
            return account != null && account.CreateBankFile
                ? new IBankFileFormatOptions[] { new BankFileFormatOptions { Name = PlainFormatName, FileExtension = ".txt" } }
                : new IBankFileFormatOptions[0];
        }

        public IBankFileFormatOptions GetOnlineBankFormatOption()
        {
            return new BankFileFormatOptions { Name = "Online payment", IsOnline = true };
        }

        /// <summary>
        /// Every check adds to one list instead of returning early, so several errors and warnings
        /// can come back together.
        /// </summary>
        public IEnumerable<IValidationResult> Validate(ICashPaymentEvent payment, DateTime bankProcessingDate, DateTime transmissionDate, DateTime systemProcessingDate, IBankFileFormatOptions bankFormatOptions)
        {
            var results = new List<IValidationResult>();
            var account = Account(payment);
            if (!payment.Lines.OfType<ICashPaymentEventElectronicPaymentLine>().Any())
            {
                results.Add(new ValidationResult(Severity.Error, nameof(payment.Lines), "Select at least one payment to pay."));
            }
            // The account checks exclude one another: no account is an error, no format is only a
            // warning, and the six direct entry fields are checked only for a non-online format.
            // IsNullOrEmpty lets a field of spaces pass.
            if (account == null)
            {
                results.Add(new ValidationResult(Severity.Error, nameof(payment.AccountId), "Choose the account to pay from."));
            }
            else if (bankFormatOptions == null)
            {
                results.Add(new ValidationResult(Severity.Warning, nameof(payment.AccountId), "The account is not set to create bank files, so no bank file will be made."));
            }
            else if (!bankFormatOptions.IsOnline && new[] { account.BankCode, account.CompanyTradingName, account.BankAccountName, account.BankAccountNumber, account.BankNumber, account.DirectEntryUserId }.Any(string.IsNullOrEmpty))
            {
                results.Add(new ValidationResult(Severity.Error, nameof(payment.AccountId), "The account's direct entry details are incomplete."));
            }
            // Only the date parts are compared, so a bank date one day before the system date
            // warns, but an earlier time on the same day does not.
            if (bankProcessingDate.Date < systemProcessingDate.Date)
            {
                results.Add(new ValidationResult(Severity.Warning, nameof(payment.DateOccurred), "The bank processing date is before today."));
            }
            if (transmissionDate.Date > bankProcessingDate.Date)
            {
                results.Add(new ValidationResult(Severity.Warning, nameof(payment.DateOccurred), "The payments are sent to the bank after their processing date."));
            }
            return results;
        }

        public byte[] CreateBankFile(ICashPaymentEvent payment, DateTime bankProcessingDate)
        {
            var account = Account(payment);
            var lines = payment.Lines.OfType<ICashPaymentEventElectronicPaymentLine>().ToList();
            var text = new StringBuilder();
            // The processing date is written as yyyyMMdd with the invariant culture, so the header
            // does not change with the machine's locale.
            text.AppendLine(string.Join(",", "H", account.BankCode, account.CompanyTradingName, account.DirectEntryUserId, account.BankNumber, account.BankAccountNumber, bankProcessingDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)));
            foreach (var line in lines)
            {
                // A pay goes on with the bank accounts it is paid into: each one's BSB, number, name and amount.
                var accounts = ElectronicPaymentLines.TypeOf(line) != ElectronicPaymentTypes.EmployeePayment ? new string[0] : _database.Table<EmployeePaymentEvent>().Where(p => p.Id == line.LinkedEventId).SelectMany(p => p.EmployeePaymentEventAllocations.OrderBy(a => a.Key))
                    .Select(a => string.Join(",", a.Value.BankingDetails.BankNumber, a.Value.BankingDetails.AccountNumber, a.Value.BankingDetails.AccountName, a.Value.CalculatedAmount.ToString("0.00", CultureInfo.InvariantCulture))).ToArray();
                // A non-employee line ends after its five fields, while an employee pay whose
                // allocations are ordered by key and split over two accounts gives 5 plus 8, that
                // is 13 fields.
                text.AppendLine(string.Join(",", new object[] { "D", ElectronicPaymentLines.TypeOf(line), line.LinkedEventId, line.Amount.Value.ToString("0.00", CultureInfo.InvariantCulture), payment.StatementText }.Concat(accounts)));
            }
            // Count and total come from the same line list as the detail records, so two payments
            // of 12.50 and 7.25 give T,2,19.75.
            text.AppendLine(string.Join(",", "T", lines.Count, lines.Sum(l => l.Amount.Value).ToString("0.00", CultureInfo.InvariantCulture)));
            // ASCII encoding turns any character outside it, such as an accented payee name, into
            // a question mark.
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        private Account Account(ICashPaymentEvent payment)
        {
            // Returns null when no account has the payment's account id.
            return _database.Table<Account>().FirstOrDefault(a => a.Id == payment.AccountId);
        }
    }
}
