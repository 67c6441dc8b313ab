/*
 * Stores the employer's superannuation expense payroll categories through
 * PayrollCategoryStoreService. It adds a query for the super guarantee categories and a bulk
 * change of their wage percentages.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SuperannuationExpensePayrollCategoryService : PayrollCategoryStoreService<ISuperannuationExpensePayrollCategory, SuperannuationExpensePayrollCategory>, ISuperannuationExpensePayrollCategoryService, IIntSuperannuationExpensePayrollCategoryService
    {
        public SuperannuationExpensePayrollCategoryService(CompanyFileDatabase database)
            : base(database)
        {
        }

        /// <summary>The employer's superannuation categories paid because of the super guarantee.</summary>
        public IEnumerable<ISuperannuationExpensePayrollCategory> GetSuperannuationGuaranteeCategories()
        {
            // The filtered categories are materialised into a list, so the caller gets a fixed
            // snapshot.
            return GetAllItems().Where(c => c.ContributionBasis == SuperannuationContributionBasis.SuperGuarantee).ToList();
        }

        /// <summary>Sets each category's percentage of wages to its new rate, all in one save.</summary>
        public void UpdateSuperRatesForPayrollCategories(Dictionary<int, decimal> categoryIdNewRateMap)
        {
            // Categories whose Id is not a key in the map are left alone, and map keys with no
            // matching record are ignored.
            foreach (var category in Records.Where(c => categoryIdNewRateMap.ContainsKey(c.Id)))
            {
                category.CalculationBasisPercentage = categoryIdNewRateMap[category.Id];
            }
            // A single save writes every changed rate, and it runs even when nothing matched.
            Database.Save();
        }
    }
}
