/*
 * Sets the currency gain or loss shown on foreign-currency receive-payment and pay-bill events. It
 * previews the event's multicurrency journal through the event service and reads the line posted
 * to the company's currency gain/loss default account. The two overloads follow the same steps and
 * differ only in event and service types.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class GainOrLossExtensions
    {
        public static void CalculateGainOrLossAmount(this UIReceivePaymentEvent DataRecord,
            IEnumerable<IUIDefaultAccount> DefaultAccounts,
            IReceivePaymentEventService ObjectService)
        {
            // Non-foreign events and reversals return before the reset below, so their
            // GainOrLossAmount keeps whatever value it already had.
            if (!DataRecord.IsForeignPayment || DataRecord.IsReversal)
            {
                return;
            }

            var journalTransactions = ObjectService.PreviewEventMulticurrency(DataRecord.BusinessObject, null);
            var currencyGainLossAccount = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CurrencyGainLossExpense);
            // The amount is reset before the account lookup, so a missing gain/loss default
            // account leaves it at 0.
            DataRecord.GainOrLossAmount = 0.0M;
            if (currencyGainLossAccount == null)
            {
                return;
            }

            foreach (var tran in journalTransactions)
            {
                // Only the first transaction with a line on that account counts; SingleOrDefault
                // throws if one transaction holds two or more such lines.
                var foundLine = tran.JournalLines.SingleOrDefault(line => line.AccountId == currencyGainLossAccount.AccountId);
                if (foundLine != null)
                {
                    // A credit is a gain and a debit is a loss: a credit of 12.50 gives 12.50, and
                    // a debit of 12.50 gives -12.50.
                    decimal calculatedAmount = foundLine.IsCredit ? foundLine.Amount.Value : -foundLine.Amount.Value;
                    DataRecord.GainOrLossAmount = calculatedAmount;
                    return;
                }
            }
        }

        public static void CalculateGainOrLossAmount(this UIPayBillEvent DataRecord,
            IEnumerable<IUIDefaultAccount> DefaultAccounts,
            IPayBillEventService ObjectService)
        {
            // The same rules apply as in the receive-payment overload above: early return, reset
            // to 0, then first matching line.
            if (!DataRecord.IsForeignPayment || DataRecord.IsReversal)
            {
                return;
            }

            var journalTransactions = ObjectService.PreviewEventMulticurrency(DataRecord.BusinessObject, null);
            var currencyGainLossAccount = DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CurrencyGainLossExpense);
            DataRecord.GainOrLossAmount = 0.0M;
            if (currencyGainLossAccount == null)
            {
                return;
            }

            foreach (var tran in journalTransactions)
            {
                var foundLine = tran.JournalLines.SingleOrDefault(line => line.AccountId == currencyGainLossAccount.AccountId);
                if (foundLine != null)
                {
                    decimal calculatedAmount = foundLine.IsCredit ? foundLine.Amount.Value : -foundLine.Amount.Value;
                    DataRecord.GainOrLossAmount = calculatedAmount;
                    return;
                }
            }

        }
    }
}
