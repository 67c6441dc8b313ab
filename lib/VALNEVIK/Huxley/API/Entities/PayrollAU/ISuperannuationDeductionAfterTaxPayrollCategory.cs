/*
 * Adds to the superannuation deduction category the basis on which the after-tax deduction is
 * worked out.
 */
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Superannuation taken from pay after tax.</summary>
    public interface ISuperannuationDeductionAfterTaxPayrollCategory : ISuperannuationDeductionPayrollCategory
    {
        SuperDeductionAfterTaxContributionBasis DeductionAfterTaxContributionBasis { get; set; }
    }
}
