/*
 * Numbered from zero in declared order, so SalariesAndWages is the default; adding a member before
 * the end shifts every stored value after it.
 */
namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>What an employer superannuation contribution is paid on.</summary>
    public enum ExpensePayrollCategoryContributionBasis
    {
        SalariesAndWages,
        DirectorsFees,
        DirectorsManagement,
        OtherAmount,
        CommonwealthPaid,
        DollarsPerPayPeriod,
        OrdinaryTimeEarnings,
        PercentageOfOrdinaryTime,
        SuperStandardEmployerContributions,
        SuperTopUpSupportEmployerContributions,
        TotalWages,
    }
}
