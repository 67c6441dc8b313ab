/*
 * Turns one bank adjustments entry into up to two cash events, made through the cash payment and
 * cash receipt services, and stores the ids they return on the entry. GetNewItem fills the offered
 * accounts and tax codes from the single BankDepositAdjustmentsLastUsed record. Save runs Rules
 * and throws on errors. It then inserts events only for sections with a non-zero amount and
 * updates the last-used record for those sections alone, ending with one _database.Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Records bank charges and income against an account: the fee as money spent from the
    /// account to the fee's account, the adjustment as money received into it from the
    /// adjustment's account, each with its tax code and job. A section with an amount needs an
    /// account of its own; the accounts and tax codes used are offered next time.
    /// </summary>
    public class BankDepositAdjustmentsService : IBankDepositAdjustmentsService
    {
        private readonly CompanyFileDatabase _database;

        public BankDepositAdjustmentsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IBankDepositAdjustments GetNewItem(int accountId)
        {
            var last = _database.Single<BankDepositAdjustmentsLastUsed>();
            return new BankDepositAdjustments
            {
                AccountId = accountId,
                IsTaxInclusive = true,
                LastUsedExpenseAccountId = last.ExpenseAccountId,
                LastUsedIncomeAccountId = last.IncomeAccountId,
                LastUsedExpenseTaxCodeId = last.ExpenseTaxCodeId,
                LastUsedIncomeTaxCodeId = last.IncomeTaxCodeId
            };
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            // The cast throws for any object that is not IBankDepositAdjustments; an empty or null
            // list of names returns every rule's result.
            var item = (IBankDepositAdjustments)businessObject;
            var names = propertyNames?.ToList() ?? new List<string>();
            return Rules(item).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        public IBankDepositAdjustments Save(IBankDepositAdjustments adjustments, out IEnumerable<IValidationResult> results)
        {
            // The full list goes back through results; only an error stops the save, and it does
            // so before any event is inserted.
            results = Rules(adjustments).ToList();
            if (results.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyValidationException(results);
            }
            var last = _database.Single<BankDepositAdjustmentsLastUsed>();
            if (adjustments.FeeAmount != 0)
            {
                // The payment's line carries the fee as entered, while PaidAmount goes through
                // Total, so a tax-exclusive fee is paid with its tax added; the fee memo is used
                // for both the payment and its line.
                var payment = new CashPaymentEventService(_database).InsertItem(new CashPayment
                {
                    EventId = adjustments.FeeEventId, DateOccurred = adjustments.FeeDateOccurred, Memo = adjustments.FeeMemo, AccountId = adjustments.AccountId,
                    IsTaxInclusive = adjustments.IsTaxInclusive, StatementText = adjustments.FeeText01, PaidAmount = Total(adjustments.FeeTaxCodeId, adjustments.FeeAmount, adjustments.IsTaxInclusive),
                    Lines = { new CashPaymentLine { AccountId = adjustments.FeeAccountId, TaxCodeId = adjustments.FeeTaxCodeId, JobId = adjustments.FeeJobId, Memo = adjustments.FeeMemo, Amount = adjustments.FeeAmount } }
                });
                adjustments.FeeCPEId = payment.Id;
                // The fee's account and tax code become the offered expense defaults only when a
                // fee was recorded; an entry with no fee leaves the previous defaults.
                last.ExpenseAccountId = adjustments.FeeAccountId;
                last.ExpenseTaxCodeId = adjustments.FeeTaxCodeId;
            }
            if (adjustments.AdjustmentAmount != 0)
            {
                // Mirrors the fee as a receipt into the same bank account, with ReceivedAmount
                // from Total and the line amount as entered.
                var receipt = new CashReceiptEventService(_database).InsertItem(new CashReceipt
                {
                    EventId = adjustments.AdjustmentEventId, DateOccurred = adjustments.AdjustmentDateOccurred, Memo = adjustments.AdjustmentMemo, AccountId = adjustments.AccountId,
                    IsTaxInclusive = adjustments.IsTaxInclusive, ReceivedAmount = Total(adjustments.AdjustmentTaxCodeId, adjustments.AdjustmentAmount, adjustments.IsTaxInclusive),
                    Lines = { new CashReceiptLine { AccountId = adjustments.AdjustmentAccountId, TaxCodeId = adjustments.AdjustmentTaxCodeId, JobId = adjustments.AdjustmentJobId, Memo = adjustments.AdjustmentMemo, Amount = adjustments.AdjustmentAmount } }
                });
                adjustments.AdjustmentCREId = receipt.Id;
                last.IncomeAccountId = adjustments.AdjustmentAccountId;
                last.IncomeTaxCodeId = adjustments.AdjustmentTaxCodeId;
            }
            // Writes the changed last-used record, and runs only after every insert has returned.
            _database.Save();
            return adjustments;
        }

        /// <summary>The amount paid or received: the amount itself when it includes tax, with the tax added otherwise.</summary>
        private decimal Total(int? taxCodeId, decimal amount, bool isTaxInclusive)
        {
            // An amount of 100 entered without tax, under a tax code whose tax on 100 comes to 10,
            // gives 110; entered with tax, it stays 100.
            return isTaxInclusive ? amount : amount + CashEventRules.Tax(_database, taxCodeId, amount, false);
        }

        private IEnumerable<IValidationResult> Rules(IBankDepositAdjustments item)
        {
            // An entry with neither amount is reported once, against FeeAmount.
            if (item.FeeAmount == 0 && item.AdjustmentAmount == 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.FeeAmount), "Enter a fee or an adjustment amount.");
            }
            // When both amounts are negative only one result is yielded, and it names FeeAmount.
            if (item.FeeAmount < 0 || item.AdjustmentAmount < 0)
            {
                yield return new ValidationResult(Severity.Error, item.FeeAmount < 0 ? nameof(item.FeeAmount) : nameof(item.AdjustmentAmount), "Amounts cannot be negative.");
            }
            // An account is required only for a section that has an amount, so a fee on its own
            // needs no adjustment account.
            if (item.FeeAmount != 0 && item.FeeAccountId == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.FeeAccountId), "The fee needs an account.");
            }
            if (item.AdjustmentAmount != 0 && item.AdjustmentAccountId == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.AdjustmentAccountId), "The adjustment needs an account.");
            }
        }
    }
}
