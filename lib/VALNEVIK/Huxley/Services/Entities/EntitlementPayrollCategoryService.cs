/*
 * Checks leave (entitlement) payroll categories after the shared payroll category checks. It also
 * gives a descriptor of the 0 to 100 percentage range that the client can check by its rule tag,
 * and the same range is checked again on save.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Leave categories: a percentage basis needs its category, and the percentage is at most 100.</summary>
    public class EntitlementPayrollCategoryService : PayrollCategoryStoreService<IEntitlementPayrollCategory, EntitlementPayrollCategory>, IIntEntitlementPayrollCategoryService
    {
        public EntitlementPayrollCategoryService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// The descriptor names the CommonBusinessRules.DecimalRange rule, with Min and Max as
        /// string parameters that match the check in Validate.
        /// </summary>
        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules()
        {
            return new[]
            {
                new BusinessRuleDescriptor
                {
                    ObjectType = typeof(IEntitlementPayrollCategory),
                    PropertyName = nameof(IEntitlementPayrollCategory.CalculationBasisPercentage),
                    RuleTag = "CommonBusinessRules.DecimalRange",
                    Parameters = new[] { new KeyValuePair<string, string>("Min", "0"), new KeyValuePair<string, string>("Max", "100") }
                }
            };
        }

        protected override IEnumerable<IValidationResult> Validate(IEntitlementPayrollCategory item)
        {
            foreach (var result in base.Validate(item))
            {
                yield return result;
            }
            var basis = item.CalculationBasisPayrollCategory;
            // A missing basis passes. A user-entered basis needs no category; every other basis
            // type must name one.
            if (basis != null && basis.PayrollCategoryTypeEnum != EntitlementCalculationBasisPayrollCategoryType.UserEntered && basis.PayrollCategoryId == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.CalculationBasisPayrollCategory), "Choose the category the leave accrues on.");
            }
            // Both ends are allowed, so 0 and 100 pass while 100.5 fails.
            if (item.CalculationBasisPercentage < 0 || item.CalculationBasisPercentage > 100)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.CalculationBasisPercentage), "The percentage is from 0 to 100.");
            }
        }
    }
}
