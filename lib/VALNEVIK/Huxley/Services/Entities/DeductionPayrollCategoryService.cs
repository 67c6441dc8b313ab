/*
 * Checks deduction payroll categories before they are stored: the shared payroll category checks
 * run first, then one more rule follows for deductions worked out as a percentage.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Deductions: a percentage deduction needs the wages it is a percentage of.</summary>
    public class DeductionPayrollCategoryService : PayrollCategoryStoreService<IDeductionPayrollCategory, DeductionPayrollCategory>, IIntDeductionPayrollCategoryService
    {
        public DeductionPayrollCategoryService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IDeductionPayrollCategory item)
        {
            foreach (var result in base.Validate(item))
            {
                yield return result;
            }
            // Only a percentage basis with no category id is refused; a deduction that is not a
            // percentage may leave the basis empty.
            if (item.IsCalculationBasisPercentage && item.CalculationBasisPayrollCategoryId == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.CalculationBasisPayrollCategoryId), "Choose the wages the percentage is of.");
            }
        }
    }
}
