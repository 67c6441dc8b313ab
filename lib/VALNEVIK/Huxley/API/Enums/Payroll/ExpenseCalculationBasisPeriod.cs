namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period an employer expense's fixed amount is for.</summary>
    public enum ExpenseCalculationBasisPeriod
    {
        Day,
        Week,
        Fortnight,
    }
}
