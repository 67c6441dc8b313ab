using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Money waiting in the undeposited funds account: receipts, customer payments and supplier refunds received
    /// into it whose amount no bank deposit has taken in yet (a reversed deposit gives it back), each taken in by
    /// a deposit line of the line type naming a transaction of its kind.
    /// </summary>
    public static class BankDepositLines
    {
        /// <summary>A copy of the deposit line, naming the same transaction, of the opposite amount.</summary>
        public static ICashReceiptEventLineBase Negated(ICashReceiptEventBankDepositLine line)
        {
            var negated = (ICashReceiptEventBankDepositLine)JToken.FromObject(line).ToObject(line.GetType());
            negated.Amount = -line.Amount;
            return negated;
        }

        /// <summary>A transaction of that id that a recorded bank deposit took in and no reversal of it gave back.</summary>
        public static bool IsDeposited(CompanyFileDatabase database, int id)
        {
            return Deposited(database)[id].Sum() != 0;
        }

        /// <summary>A transaction a recorded bank deposit took in is not reversed: its reversal would take out of the undeposited funds what the deposit took from them.</summary>
        public static void RefuseDeposited(CompanyFileDatabase database, int id)
        {
            if (IsDeposited(database, id))
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, "Id", "This transaction is in a recorded bank deposit: delete or reverse the deposit first.") });
            }
        }

        /// <summary>The money waiting to be deposited, dated up to the date, received by one of the payment methods (any when none are named), oldest first.</summary>
        public static IList<IPrepareBankDepositSummary> Undeposited(CompanyFileDatabase database, DateTime endOfDay, string[] paymentMethods)
        {
            var accountId = database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.UndepositedFunds)?.AccountId;
            if (accountId == null)
            {
                return new List<IPrepareBankDepositSummary>();
            }
            // Transactions of every kind share one run of ids, so a deposit line's transaction is known by its id alone.
            var deposited = Deposited(database);
            var methods = database.Table<PaymentMethod>();
            Func<int, string> method = id => methods.FirstOrDefault(m => m.Id == id)?.Description ?? string.Empty;
            var receipts = database.Table<CashReceipt>().Where(r => r.AccountId == accountId)
                .Select(r => new PrepareBankDepositSummary { BusinessEventId = r.Id, DepositLine = new CashReceiptBankDepositFromCashReceiptLine { CashReceiptEventId = r.Id }, DateOccurred = r.DateOccurred, EventId = r.EventId, Memo = r.Memo, PaymentMethod = method(r.PaymentBankingDetails?.PaymentMethodId ?? 0), Amount = r.ReceivedAmount, UndepositedFundsAccountId = accountId.Value });
            var payments = database.Table<ReceivePaymentEvent>().Where(p => p.AccountId == accountId)
                .Select(p => new PrepareBankDepositSummary { BusinessEventId = p.Id, DepositLine = new CashReceiptBankDepositFromReceivePaymentLine { ReceivePaymentEventId = p.Id }, DateOccurred = p.DateOccurred, EventId = p.EventId, Memo = p.Memo, PaymentMethod = method(p.PaymentBankingDetails?.PaymentMethodId ?? 0), Amount = p.Amount.Value, UndepositedFundsAccountId = accountId.Value });
            var refunds = database.Table<ReceiveRefund>().Where(r => r.AccountId == accountId)
                .Select(r => new PrepareBankDepositSummary { BusinessEventId = r.Id, DepositLine = new CashReceiptBankDepositFromReceiveRefundLine { ReceiveRefundEventId = r.Id }, DateOccurred = r.DateOccurred, EventId = r.EventId, Memo = r.Memo, PaymentMethod = method(r.PaymentBankingDetails?.PaymentMethodId ?? 0), Amount = r.Lines.Sum(l => l.Amount.Value), UndepositedFundsAccountId = accountId.Value });
            return receipts.Concat(payments).Concat(refunds)
                .Where(s => !deposited[s.BusinessEventId].Sum().Equals(s.Amount) && s.DateOccurred <= endOfDay && s.Amount != 0 && (paymentMethods.Length == 0 || paymentMethods.Contains(s.PaymentMethod)))
                .OrderBy(s => s.DateOccurred).ThenBy(s => s.EventId)
                .Select(s => (IPrepareBankDepositSummary)s).ToList();
        }

        private static ILookup<int, decimal> Deposited(CompanyFileDatabase database)
        {
            return database.Table<CashReceipt>().SelectMany(r => r.Lines).OfType<ICashReceiptEventBankDepositLine>().ToLookup(l => l.OriginalEventId, l => l.Amount);
        }
    }
}
