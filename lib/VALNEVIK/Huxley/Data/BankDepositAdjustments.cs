/*
 * Carries the two optional entries that can go with a bank deposit: a fee and an adjustment, each
 * with its own event id, date, amount, account, tax code, job and memo. One tax-inclusive flag
 * covers the record, and the last-used expense and income accounts and tax codes are carried as
 * well.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class BankDepositAdjustments : IBankDepositAdjustments
    {
        public int AccountId { get; set; }
        public bool IsTaxInclusive { get; set; }
        public string FeeEventId { get; set; }
        public DateTime FeeDateOccurred { get; set; }
        public decimal FeeAmount { get; set; }
        public int? FeeAccountId { get; set; }
        public int? FeeTaxCodeId { get; set; }
        public int? FeeJobId { get; set; }
        public string FeeMemo { get; set; }
        public string FeeText01 { get; set; }
        public string AdjustmentEventId { get; set; }
        public DateTime AdjustmentDateOccurred { get; set; }
        public decimal AdjustmentAmount { get; set; }
        public int? AdjustmentAccountId { get; set; }
        public int? AdjustmentTaxCodeId { get; set; }
        public int? AdjustmentJobId { get; set; }
        public string AdjustmentMemo { get; set; }
        /// <summary>
        /// These two flags say separately whether the fee section and the adjustment section are to
        /// be validated, so either can be checked without the other.
        /// </summary>
        public bool ValidateFeesSection { get; set; }
        public bool ValidateAdjustmentSection { get; set; }
        public int? FeeCPEId { get; set; }
        public int? AdjustmentCREId { get; set; }
        public int? LastUsedExpenseAccountId { get; set; }
        public int? LastUsedIncomeAccountId { get; set; }
        public int? LastUsedExpenseTaxCodeId { get; set; }
        public int? LastUsedIncomeTaxCodeId { get; set; }
    }
}
