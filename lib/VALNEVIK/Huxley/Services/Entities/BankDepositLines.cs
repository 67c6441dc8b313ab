using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Money waiting in the undeposited funds account: receipts and customer payments received
    /// into it whose amount no bank deposit has taken in yet (a reversed deposit gives it back).
    /// </summary>
    public static class BankDepositLines
    {
        public static ICashReceiptEventLineBase Negated(ICashReceiptEventBankDepositLine line)
        {
            var payment = line as ICashReceiptEventBankDepositFromReceivePaymentLine;
            return payment != null
                ? (ICashReceiptEventLineBase)new CashReceiptBankDepositFromReceivePaymentLine { AccountId = line.AccountId, JobId = line.JobId, Amount = -line.Amount, ReceivePaymentEventId = payment.ReceivePaymentEventId }
                : new CashReceiptBankDepositFromCashReceiptLine { AccountId = line.AccountId, JobId = line.JobId, Amount = -line.Amount, CashReceiptEventId = line.OriginalEventId };
        }

        /// <summary>A receipt (or customer payment) of that id that a recorded bank deposit took in and no reversal of it gave back.</summary>
        public static bool IsDeposited(CompanyFileDatabase database, int id, bool isCustomerPayment)
        {
            var lines = database.Table<CashReceipt>().SelectMany(r => r.Lines);
            return (isCustomerPayment
                ? lines.OfType<ICashReceiptEventBankDepositFromReceivePaymentLine>().Where(l => l.ReceivePaymentEventId == id).Sum(l => l.Amount)
                : lines.OfType<ICashReceiptEventBankDepositFromCashReceiptLine>().Where(l => l.CashReceiptEventId == id).Sum(l => l.Amount)) != 0;
        }

        /// <summary>The money waiting to be deposited, dated up to the date, received by one of the payment methods (any when none are named), oldest first.</summary>
        public static IList<IPrepareBankDepositSummary> Undeposited(CompanyFileDatabase database, DateTime endOfDay, string[] paymentMethods)
        {
            var accountId = database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.UndepositedFunds)?.AccountId;
            if (accountId == null)
            {
                return new List<IPrepareBankDepositSummary>();
            }
            var depositLines = database.Table<CashReceipt>().SelectMany(r => r.Lines).OfType<ICashReceiptEventBankDepositLine>().ToList();
            var methods = database.Table<PaymentMethod>();
            Func<int, string> method = id => methods.FirstOrDefault(m => m.Id == id)?.Description ?? string.Empty;
            var receipts = database.Table<CashReceipt>()
                .Where(r => r.AccountId == accountId && !depositLines.OfType<ICashReceiptEventBankDepositFromCashReceiptLine>().Where(l => l.CashReceiptEventId == r.Id).Sum(l => l.Amount).Equals(r.ReceivedAmount))
                .Select(r => new PrepareBankDepositSummary { BusinessEventId = r.Id, DateOccurred = r.DateOccurred, EventId = r.EventId, Memo = r.Memo, PaymentMethod = method(r.PaymentBankingDetails?.PaymentMethodId ?? 0), Amount = r.ReceivedAmount, UndepositedFundsAccountId = accountId.Value });
            var payments = database.Table<ReceivePaymentEvent>()
                .Where(p => p.AccountId == accountId && !depositLines.OfType<ICashReceiptEventBankDepositFromReceivePaymentLine>().Where(l => l.ReceivePaymentEventId == p.Id).Sum(l => l.Amount).Equals(p.Amount.Value))
                .Select(p => new PrepareBankDepositSummary { BusinessEventId = p.Id, IsCustomerPayment = true, DateOccurred = p.DateOccurred, EventId = p.EventId, Memo = p.Memo, PaymentMethod = method(p.PaymentBankingDetails?.PaymentMethodId ?? 0), Amount = p.Amount.Value, UndepositedFundsAccountId = accountId.Value });
            return receipts.Concat(payments)
                .Where(s => s.DateOccurred <= endOfDay && s.Amount != 0 && (paymentMethods.Length == 0 || paymentMethods.Contains(s.PaymentMethod)))
                .OrderBy(s => s.DateOccurred).ThenBy(s => s.EventId)
                .Select(s => (IPrepareBankDepositSummary)s).ToList();
        }
    }
}
