/*
 * Checks employer expense payroll categories after the shared checks. It adds a 31-character name
 * limit, given to the client as a StringMaxLength rule descriptor and checked again on save, and
 * it needs a wages category for a percentage expense.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Employer expenses: a percentage expense needs its wages; the name is at most 31 characters.</summary>
    public class ExpensePayrollCategoryService : PayrollCategoryStoreService<IExpensePayrollCategory, ExpensePayrollCategory>, IIntExpensePayrollCategoryService
    {
        /// <summary>
        /// Used by both the descriptor and the check, but the error message carries its own copy of
        /// the number.
        /// </summary>
        private const int NameMaxLength = 31;

        public ExpensePayrollCategoryService(CompanyFileDatabase database) : base(database)
        {
        }

        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules()
        {
            return new[]
            {
                new BusinessRuleDescriptor
                {
                    ObjectType = typeof(IExpensePayrollCategory),
                    PropertyName = nameof(IExpensePayrollCategory.Name),
                    RuleTag = "CommonBusinessRules.StringMaxLength",
                    Parameters = new[] { new KeyValuePair<string, string>("MaxLength", NameMaxLength.ToString()) }
                }
            };
        }

        protected override IEnumerable<IValidationResult> Validate(IExpensePayrollCategory item)
        {
            foreach (var result in base.Validate(item))
            {
                yield return result;
            }
            // A null name is not checked here. A name of 32 characters fails, while one of 31
            // passes.
            if (item.Name != null && item.Name.Length > NameMaxLength)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "A payroll category name has at most 31 characters.");
            }
            // Only a percentage basis with no category id is refused.
            if (item.IsCalculationBasisPercentage && item.CalculationBasisPayrollCategoryId == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.CalculationBasisPayrollCategoryId), "Choose the wages the percentage is of.");
            }
        }
    }
}
