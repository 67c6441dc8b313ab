namespace VALNEVIK.Huxley.Data
{
    /// <summary>The accounts and tax codes the last bank and deposit adjustments were entered with, offered next time.</summary>
    public class BankDepositAdjustmentsLastUsed
    {
        public int? ExpenseAccountId { get; set; }
        public int? IncomeAccountId { get; set; }
        public int? ExpenseTaxCodeId { get; set; }
        public int? IncomeTaxCodeId { get; set; }
    }
}
