/*
 * Answers which entitlement categories an employee accrues that are linked to a given hourly wages
 * category, by joining three dictionaries of the reference data container.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.API.Projections
{
    public static class PayRunReferenceDataContainerExtensions
    {
        /// <summary>The entitlement categories the employee accrues that leave of the hourly wages category is taken from.</summary>
        public static IEnumerable<int> GetEntitlementsForEmployeeWithLinkedPayrollCategory(this IPayRunReferenceDataContainer referenceData, int employeeId, int hourlyWagesPayrollCategoryId)
        {
            // Collects every detail key whose record belongs to the employee, so an employee with
            // several detail records is fully covered.
            var detailsIds = referenceData.EmployeePayrollDetails.Where(d => d.Value.EmployeeId == employeeId).Select(d => d.Key).ToList();
            var accrued = referenceData.EmployeePayrollDetailsEntitlementAccrual.Values.Where(a => detailsIds.Contains(a.EmployeePayrollDetailsId)).Select(a => a.EntitlementPayrollCategoryId);
            // Example: map entries with parents 5 and 6 for the hourly category and accruals of 6
            // and 9 give 6; Intersect also drops repeats, and ToList makes the result a fixed list
            // rather than a lazy query.
            return referenceData.LinkedPayrollCategoryMap.Values.Where(m => m.LinkedHourlyWagesPayrollCategoryId == hourlyWagesPayrollCategoryId)
                .Select(m => m.ParentPayrollCategoryId).Intersect(accrued).ToList();
        }
    }
}
