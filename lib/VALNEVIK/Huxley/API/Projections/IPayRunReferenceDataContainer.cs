/*
 * Gathers into one read-only container what a pay run needs: payroll settings, category registers,
 * employee details, payroll categories, entitlement accruals and the linked category map, the
 * dictionaries keyed by int id. GetEntitlementsForEmployeeWithLinkedPayrollCategory joins three of
 * these dictionaries; StpPhaseStatus and Licence are carried along as plain values.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>The company file's payroll records a pay run is worked out and checked with.</summary>
    public interface IPayRunReferenceDataContainer
    {
        IPayrollSettings PayrollSettings { get; }
        IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; }
        IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; }
        IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; }
        IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> EmployeePayrollDetailsEntitlementAccrual { get; }
        IDictionary<int, ILinkedPayrollCategoryMapProjection> LinkedPayrollCategoryMap { get; }
        bool StpPhaseStatus { get; }
        IUICompanyFileLicence Licence { get; }
    }
}
