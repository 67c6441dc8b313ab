namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The kinds of payroll liability paid.</summary>
    public enum PayLiabilityType
    {
        Deduction,
        Expense,
        Superannuation,
        Tax,
    }
}
