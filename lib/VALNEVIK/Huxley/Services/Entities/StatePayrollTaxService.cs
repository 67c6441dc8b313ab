/*
 * Checks each state's payroll tax record before StoreService stores it. The state may appear only
 * once, and the rate must lie between 0 and 100. The two checks run independently, so one item can
 * get both errors.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The payroll tax settings of each state, one record a state.</summary>
    public class StatePayrollTaxService : StoreService<IStatePayrollTax, StatePayrollTax>, IIntStatePayrollTaxService
    {
        public StatePayrollTaxService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IStatePayrollTax item)
        {
            // The item's own Id is skipped, so an update that keeps its state is not taken for a
            // duplicate.
            if (Records.Any(r => r.Id != item.Id && r.State == item.State))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.State), "This state's payroll tax is set up already.");
            }
            // Both bounds are allowed: 0 and 100 pass, while -0.5 or 100.01 fail.
            if (item.PayrollTaxRatePercentage < 0 || item.PayrollTaxRatePercentage > 100)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.PayrollTaxRatePercentage), "The payroll tax rate must be between 0% and 100%.");
            }
        }
    }
}
