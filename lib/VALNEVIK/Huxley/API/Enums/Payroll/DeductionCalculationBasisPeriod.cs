namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>The period a deduction's fixed amount is for.</summary>
    public enum DeductionCalculationBasisPeriod
    {
        Week,
        Fortnight,
        Annual,
        Change,
    }
}
