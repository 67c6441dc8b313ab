namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The kinds of superannuation a liability is accrued by.</summary>
    public enum SuperannuationType
    {
        Expense,
        DeductionBeforeTax,
        DeductionAfterTax,
    }
}
