/*
 * Answers the company data auditor's yes/no checks by recomputing, from the stored transactions,
 * what accounts and lines should hold. Reconciliation checks build an expected amount from source
 * records and pass it, with the account and date, to Differs, which rebuilds the account's balance
 * at that date from its current balance and monthly register activity. Range checks filter with
 * InRange, which includes both ends. Job and tax-code checks look at each line's account or item,
 * and the tax checks recompute tax through Tax. Each check returns as soon as one exception is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The company data auditor's checks over the company file: linked accounts' balances against
    /// the transactions they stand for, dates, jobs and tax on transaction lines. An account's
    /// balance at a date is its current balance less its registers' activity of later months.
    /// </summary>
    public class PresentationCompanyDataAuditorReportsService : IPresentationCompanyDataAuditorReportsService
    {
        /// <summary>
        /// The database every check reads; it is set once by the constructor.
        /// </summary>
        private readonly CompanyFileDatabase _database;

        public PresentationCompanyDataAuditorReportsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool ReceivablesReconciliationExceptionsExist(DateTime asOfDate)
        {
            // Sums the unpaid remainder (TotalAmount less AmountPaid) of every sale dated on or
            // before asOfDate, with the date itself included.
            var owed = _database.Table<SaleEvent>().Where(s => s.DateOccurred <= asOfDate).Sum(s => s.TotalAmount - s.AmountPaid);
            // When no receivables account is linked, Differs returns false, so the check reports
            // no exception.
            return Differs(Linked(DefaultAccountSettingType.AccountsReceivable), asOfDate, owed);
        }

        public bool PayablesReconciliationExceptionsExist(DateTime asOfDate)
        {
            var owing = _database.Table<PurchaseEvent>().Where(p => p.DateOccurred <= asOfDate).Sum(p => p.TotalAmount - p.AmountPaid);
            return Differs(Linked(DefaultAccountSettingType.AccountsPayable), asOfDate, owing);
        }

        public bool InventoryValueReconciliationExceptionsExist(DateTime asOfDate)
        {
            // The movements are loaded once into a list, so each account group below filters the
            // same list in memory.
            var movements = _database.Table<ItemMovement>().Where(m => m.Date <= asOfDate).ToList();
            // Inventory items are grouped by their inventoried account, and each account is
            // expected to equal the sum of its items' movements. Example: two items on one account
            // with movements of 100 and -30 expect a balance of 70.
            return _database.Table<Item>().Where(i => i.IsInventory && i.InventoriedAcctId.HasValue).GroupBy(i => i.InventoriedAcctId)
                .Any(g => Differs(g.Key, asOfDate, movements.Where(m => g.Any(i => i.Id == m.ItemId)).Sum(m => m.Amount)));
        }

        public bool FutureDatedTransactionsExist(DateTime asOfDate)
        {
            // True when any date that Dates gathers falls after asOfDate.
            return Dates().Any(d => d > asOfDate);
        }

        /// <summary>Payments in the range applied to a sale or purchase dated after the payment.</summary>
        public bool PrepaidTransactionsExist(DateTime fromDate, DateTime toDate)
        {
            // Each receipt line is checked by fetching its sale. A sale that cannot be found gives
            // a null date, which compares as false, so it does not count. Example: a payment on
            // the 10th applied to a sale dated the 12th counts.
            var received = _database.Table<ReceivePaymentEvent>().Where(p => InRange(p.DateOccurred, fromDate, toDate))
                .Any(p => p.Lines.OfType<ReceivePaymentToSaleEventLine>().Any(l => _database.FindById<SaleEvent>(l.SaleEventId)?.DateOccurred > p.DateOccurred));
            // Bill payments are searched only when no prepaid customer receipt was found.
            return received || _database.Table<PayBillEvent>().Where(p => InRange(p.DateOccurred, fromDate, toDate))
                .Any(p => p.Lines.OfType<PayBillToPurchaseEventLine>().Any(l => _database.FindById<PurchaseEvent>(l.PurchaseEventId)?.DateOccurred > p.DateOccurred));
        }

        /// <summary>The undeposited funds account's balance at the range's end against the money waiting to be deposited then.</summary>
        public bool DepositTransactionsExist(DateTime fromDate, DateTime toDate)
        {
            // The balance is taken at toDate and compared with the sum of the amounts Undeposited
            // returns as of toDate.
            return Differs(Linked(DefaultAccountSettingType.UndepositedFunds), toDate, BankDepositLines.Undeposited(_database, toDate, new string[0]).Sum(s => s.Amount));
        }

        /// <summary>Spend and receive money lines in the range to a profit and loss account with no job.</summary>
        public bool JobExceptionsCashExist(DateTime fromDate, DateTime toDate)
        {
            // Zero-amount lines are skipped, and a line with no account is never profit and loss,
            // so neither raises an exception.
            return _database.Table<CashPayment>().Where(p => InRange(p.DateOccurred, fromDate, toDate)).SelectMany(p => p.Lines.OfType<CashPaymentLine>()).Any(l => l.Amount != 0 && !l.JobId.HasValue && IsProfitAndLoss(l.AccountId))
                || _database.Table<CashReceipt>().Where(r => InRange(r.DateOccurred, fromDate, toDate)).SelectMany(r => r.Lines.OfType<CashReceiptLine>()).Any(l => l.Amount != 0 && !l.JobId.HasValue && IsProfitAndLoss(l.AccountId));
        }

        /// <summary>Sale and purchase lines in the range to a profit and loss account with no job.</summary>
        public bool JobExceptionsInvoiceExist(DateTime fromDate, DateTime toDate)
        {
            return SaleLines(fromDate, toDate).Any(l => l.Amount != 0 && !l.JobId.HasValue && IsProfitAndLoss(l.AccountId))
                || PurchaseLines(fromDate, toDate).Any(l => l.Amount != 0 && !l.JobId.HasValue && IsProfitAndLoss(l.AccountId));
        }

        /// <summary>Posted transactions undone in the range: the reversals recorded then.</summary>
        public bool AuditTrailChangesExist(DateTime fromDate, DateTime toDate)
        {
            // Only reversals of purchases, cash receipts, pay refunds and employee payments are
            // counted; employee payments are dated by PaymentDate.
            return _database.Table<PurchaseEvent>().Any(p => p.IsReversal && InRange(p.DateOccurred, fromDate, toDate))
                || _database.Table<CashReceipt>().Any(r => r.IsReversal && InRange(r.DateOccurred, fromDate, toDate))
                || _database.Table<PayRefund>().Any(r => r.IsReversal && InRange(r.DateOccurred, fromDate, toDate))
                || _database.Table<EmployeePaymentEvent>().Any(p => p.IsReversal && InRange(p.PaymentDate, fromDate, toDate));
        }

        /// <summary>Each payroll liability account's balance against the liabilities pays accrued to it and no payment has paid.</summary>
        public bool PayrollLiabilityReconciliationExceptionsExist(DateTime asOfDate)
        {
            // Each unpaid liability up to asOfDate is tagged with its category's payable account;
            // a category that is not found gives a null account, which matches no account below.
            var unpaid = new PayLiabilityEventService(_database).GetUnpaidLiabilities().Where(l => l.DateOccurred <= asOfDate)
                .Select(l => new { l.Amount, AccountId = Payable(l.PayrollCategoryId) }).ToList();
            // Every distinct payable account of any payroll category is compared with the unpaid
            // liabilities tagged to it; an account with none is expected to be 0.
            return _database.Table<PayrollCategory>().Select(c => PayrollAccounts.Payable(_database, c, c.Type)).Where(a => a.HasValue).Distinct()
                .Any(a => Differs(a, asOfDate, unpaid.Where(l => l.AccountId == a).Sum(l => l.Amount)));
        }

        public bool TaxAmountVarianceSalesExist(DateTime fromDate, DateTime toDate)
        {
            // A line is flagged when its stored tax is off by a cent or more. Example: 110
            // tax-inclusive at rate 10 gives 10.00, so a stored 9.99 differs by 0.01 and is
            // flagged.
            return _database.Table<SaleEvent>().Where(s => InRange(s.DateOccurred, fromDate, toDate))
                .Any(s => s.Lines.Any(l => l.TaxCodeId.HasValue && Math.Abs(l.TaxAmount - Tax(l.TaxCodeId, l.Amount, s.IsTaxInclusive)) >= 0.01m));
        }

        public bool TaxAmountVariancePurchasesExist(DateTime fromDate, DateTime toDate)
        {
            return _database.Table<PurchaseEvent>().Where(p => InRange(p.DateOccurred, fromDate, toDate))
                .Any(p => p.Lines.Any(l => l.TaxCodeId.HasValue && Math.Abs(l.TaxAmount - Tax(l.TaxCodeId, l.Amount, p.IsTaxInclusive)) >= 0.01m));
        }

        /// <summary>Sale and purchase lines in the range whose tax code is not their item's or else their account's tax code.</summary>
        public bool TaxCodeExceptionsInvoiceExist(DateTime fromDate, DateTime toDate)
        {
            // The expected code is the item's sell tax code when the line has an item, and
            // otherwise its account's code. An item that cannot be found, or one with no code,
            // gives no expected code and so no exception.
            return SaleLines(fromDate, toDate).Any(l => l.Amount != 0 && Differs(l.TaxCodeId, l.ItemId.HasValue ? _database.FindById<Item>(l.ItemId.Value)?.SoldItem?.SellTaxCodeId : AccountTaxCode(l.AccountId)))
                || PurchaseLines(fromDate, toDate).Any(l => l.Amount != 0 && Differs(l.TaxCodeId, l.ItemId.HasValue ? _database.FindById<Item>(l.ItemId.Value)?.PurchasedItem?.BuyTaxCodeId : AccountTaxCode(l.AccountId)));
        }

        /// <summary>Spend and receive money lines in the range whose tax code is not their account's.</summary>
        public bool TaxCodeExceptionsCashExist(DateTime fromDate, DateTime toDate)
        {
            return _database.Table<CashPayment>().Where(p => InRange(p.DateOccurred, fromDate, toDate)).SelectMany(p => p.Lines.OfType<CashPaymentLine>()).Any(l => l.Amount != 0 && Differs(l.TaxCodeId, AccountTaxCode(l.AccountId)))
                || _database.Table<CashReceipt>().Where(r => InRange(r.DateOccurred, fromDate, toDate)).SelectMany(r => r.Lines.OfType<CashReceiptLine>()).Any(l => l.Amount != 0 && Differs(l.TaxCodeId, AccountTaxCode(l.AccountId)));
        }

        /// <summary>
        /// Each tax code's collected and paid accounts: the tax of the range's sales, purchases and
        /// spend and receive money against the accounts' activity in the range's months.
        /// </summary>
        public bool TaxCodeReconciliationExceptionsExist(DateTime fromDate, DateTime toDate)
        {
            // Holds the tax expected on each tax account, keyed by account id.
            var tax = new Dictionary<int, decimal>();
            Action<int?, decimal> add = (accountId, amount) =>
            {
                if (accountId.HasValue)
                {
                    // The first amount for an account starts from 0; a null account id is ignored.
                    tax[accountId.Value] = (tax.ContainsKey(accountId.Value) ? tax[accountId.Value] : 0) + amount;
                }
            };
            // Sale and purchase lines add their stored TaxAmount, while the spend and receive
            // money lines below add the amount Tax computes.
            foreach (var line in SaleLines(fromDate, toDate).Where(l => l.TaxCodeId.HasValue))
            {
                add(_database.FindById<TaxCode>(line.TaxCodeId.Value)?.CollectedAccountId, line.TaxAmount);
            }
            foreach (var line in PurchaseLines(fromDate, toDate).Where(l => l.TaxCodeId.HasValue))
            {
                add(_database.FindById<TaxCode>(line.TaxCodeId.Value)?.PaidAccountId, line.TaxAmount);
            }
            foreach (var payment in _database.Table<CashPayment>().Where(p => InRange(p.DateOccurred, fromDate, toDate)))
            {
                foreach (var line in payment.Lines.OfType<CashPaymentLine>().Where(l => l.TaxCodeId.HasValue))
                {
                    add(_database.FindById<TaxCode>(line.TaxCodeId.Value)?.PaidAccountId, Tax(line.TaxCodeId, line.Amount, payment.IsTaxInclusive));
                }
            }
            foreach (var receipt in _database.Table<CashReceipt>().Where(r => InRange(r.DateOccurred, fromDate, toDate)))
            {
                foreach (var line in receipt.Lines.OfType<CashReceiptLine>().Where(l => l.TaxCodeId.HasValue))
                {
                    add(_database.FindById<TaxCode>(line.TaxCodeId.Value)?.CollectedAccountId, Tax(line.TaxCodeId, line.Amount, receipt.IsTaxInclusive));
                }
            }
            // Months are numbered as year times 12 plus month, so a range can be compared across
            // years. Example: month 3 of year 10 is 123. Whole months count even when the range
            // starts or ends mid-month.
            var first = fromDate.Year * 12 + fromDate.Month;
            var last = toDate.Year * 12 + toDate.Month;
            // Every account named as a collected or paid account by any tax code is compared,
            // including accounts that received no tax in the range.
            var taxAccounts = _database.Table<TaxCode>().SelectMany(c => new[] { c.CollectedAccountId, c.PaidAccountId }).Where(a => a.HasValue).Select(a => a.Value).Distinct();
            // Register activity over the months from first to last, both included, must equal the
            // tax added for the account, or 0 when none was added.
            return taxAccounts.Any(a => _database.Table<AccountRegister>().Where(r => r.AccountId == a && r.Year * 12 + r.Month >= first && r.Year * 12 + r.Month <= last).Sum(r => r.Activity)
                                        != (tax.ContainsKey(a) ? tax[a] : 0));
        }

        private int? Linked(DefaultAccountSettingType settingType)
        {
            // Takes the first default-account row of the setting; when there is none, the result
            // is null.
            return _database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == settingType)?.AccountId;
        }

        /// <summary>Whether the account's balance at the date is not the amount; no account, no exception.</summary>
        private bool Differs(int? accountId, DateTime date, decimal amount)
        {
            // A null id or an account that cannot be found gives false, so a missing link never
            // raises an exception.
            var account = accountId.HasValue ? _database.FindById<Account>(accountId.Value) : null;
            if (account == null)
            {
                return false;
            }
            var month = date.Year * 12 + date.Month;
            // The balance at the date is the current balance less the activity of later months, so
            // the date's whole month stays in. Example: a balance of 1000 with later activity of
            // 200 and 50 gives 750.
            var later = _database.Table<AccountRegister>().Where(r => r.AccountId == account.Id && r.Year * 12 + r.Month > month).Sum(r => r.Activity);
            return account.CurrentBalance - later != amount;
        }

        private static bool Differs(int? taxCodeId, int? expectedTaxCodeId)
        {
            // With no expected code there is no exception; with one, any other code, including
            // none, is an exception.
            return expectedTaxCodeId.HasValue && taxCodeId != expectedTaxCodeId;
        }

        private static bool InRange(DateTime date, DateTime fromDate, DateTime toDate)
        {
            // Both ends are included and the time of day counts, so a toDate at midnight leaves
            // out later times on that day.
            return date >= fromDate && date <= toDate;
        }

        private IEnumerable<DateTime> Dates()
        {
            // Transfers with no date are skipped, and pays are dated by PaymentDate.
            return _database.Table<SaleEvent>().Select(s => s.DateOccurred)
                .Concat(_database.Table<PurchaseEvent>().Select(p => p.DateOccurred))
                .Concat(_database.Table<CashPayment>().Select(p => p.DateOccurred))
                .Concat(_database.Table<CashReceipt>().Select(r => r.DateOccurred))
                .Concat(_database.Table<ReceivePaymentEvent>().Select(p => p.DateOccurred))
                .Concat(_database.Table<PayBillEvent>().Select(p => p.DateOccurred))
                .Concat(_database.Table<GeneralJournal>().Select(j => j.DateOccurred))
                .Concat(_database.Table<TransferMoney>().Where(t => t.TransferDate.HasValue).Select(t => t.TransferDate.Value))
                .Concat(_database.Table<PayLiability>().Select(p => p.DateOccurred))
                .Concat(_database.Table<EmployeePaymentEvent>().Select(p => p.PaymentDate));
        }

        private IEnumerable<SaleLine> SaleLines(DateTime fromDate, DateTime toDate)
        {
            return _database.Table<SaleEvent>().Where(s => InRange(s.DateOccurred, fromDate, toDate)).SelectMany(s => s.Lines);
        }

        private IEnumerable<PurchaseLine> PurchaseLines(DateTime fromDate, DateTime toDate)
        {
            return _database.Table<PurchaseEvent>().Where(p => InRange(p.DateOccurred, fromDate, toDate)).SelectMany(p => p.Lines);
        }

        private bool IsProfitAndLoss(int? accountId)
        {
            var type = accountId.HasValue ? _database.FindById<Account>(accountId.Value)?.AccountType : null;
            // Only these five account types count as profit and loss; a missing account or a null
            // id gives false.
            return type == AccountType.Revenue || type == AccountType.CostOfSales || type == AccountType.Expense || type == AccountType.OtherIncome || type == AccountType.OtherExpense;
        }

        private int? AccountTaxCode(int? accountId)
        {
            return accountId.HasValue ? _database.FindById<Account>(accountId.Value)?.TaxCodeId : null;
        }

        private int? Payable(int payrollCategoryId)
        {
            var category = _database.FindById<PayrollCategory>(payrollCategoryId);
            // A category that cannot be found gives null; otherwise the result is whatever
            // PayrollAccounts.Payable returns for the category and its type.
            return category == null ? null : PayrollAccounts.Payable(_database, category, category.Type);
        }

        /// <summary>The tax the code's rate gives on the amount, rounded to cents.</summary>
        private decimal Tax(int? taxCodeId, decimal amount, bool isTaxInclusive)
        {
            // taxCodeId must have a value, and every caller filters on that; a code that cannot be
            // found gives rate 0 and so no tax.
            var rate = _database.FindById<TaxCode>(taxCodeId.Value)?.Rate ?? 0;
            // Inclusive amounts take amount × rate ÷ (100 + rate), exclusive ones amount × rate ÷
            // 100, and halves round away from zero. Example: 110 inclusive at 10 gives 10.00, 100
            // exclusive gives 10.00, and 0.125 rounds to 0.13.
            return Math.Round(isTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2, MidpointRounding.AwayFromZero);
        }
    }
}
