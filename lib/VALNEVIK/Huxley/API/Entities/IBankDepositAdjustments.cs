using System;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>
    /// Bank charges and income entered against an account in one go: the fee is paid out of the
    /// account (spend money), the adjustment is received into it (receive money). A section with
    /// no amount is not recorded.
    /// </summary>
    public interface IBankDepositAdjustments
    {
        int AccountId { get; set; }
        bool IsTaxInclusive { get; set; }
        string FeeEventId { get; set; }
        DateTime FeeDateOccurred { get; set; }
        decimal FeeAmount { get; set; }
        int? FeeAccountId { get; set; }
        int? FeeTaxCodeId { get; set; }
        int? FeeJobId { get; set; }
        string FeeMemo { get; set; }
        string FeeText01 { get; set; }
        string AdjustmentEventId { get; set; }
        DateTime AdjustmentDateOccurred { get; set; }
        decimal AdjustmentAmount { get; set; }
        int? AdjustmentAccountId { get; set; }
        int? AdjustmentTaxCodeId { get; set; }
        int? AdjustmentJobId { get; set; }
        string AdjustmentMemo { get; set; }
        bool ValidateFeesSection { get; set; }
        bool ValidateAdjustmentSection { get; set; }
        int? FeeCPEId { get; set; }
        int? AdjustmentCREId { get; set; }
        int? LastUsedExpenseAccountId { get; }
        int? LastUsedIncomeAccountId { get; }
        int? LastUsedExpenseTaxCodeId { get; }
        int? LastUsedIncomeTaxCodeId { get; }
    }
}
