namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>What an after-tax superannuation deduction is taken from.</summary>
    public enum SuperDeductionAfterTaxContributionBasis
    {
        SalariesAndWages,
        OtherAmount,
        DollarsPerWeek,
        PercentageOfWagesOffsetByTakeHomeEmployee,
        StandardEmployerContribution,
        SuperTopUpSupportEmployerContribution,
    }
}
