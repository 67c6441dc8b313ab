/*
 * Adds a query for the guarantee categories and a bulk rate update; each dictionary entry maps a
 * category id to its new rate, so several categories change in one call.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Superannuation the employer pays on top of wages.</summary>
    public interface ISuperannuationExpensePayrollCategoryService : IBusinessObjectService<ISuperannuationExpensePayrollCategory>
    {
        IEnumerable<ISuperannuationExpensePayrollCategory> GetSuperannuationGuaranteeCategories();
        void UpdateSuperRatesForPayrollCategories(Dictionary<int, decimal> categoryIdNewRateMap);
    }
}
