/*
 * Bundles the reference data a pay run calculation reads: payroll settings, category registers,
 * and int-keyed lookups of employee details, categories, accruals and linked categories. It also
 * holds the STP phase flag and the file's licence. Every member is settable and starts null,
 * except the flag, which starts false.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class PayRunReferenceDataContainer : IPayRunReferenceDataContainer
    {
        public IPayrollSettings PayrollSettings { get; set; }
        public IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; set; }
        public IDictionary<int, IEmployeePayrollDetailProjection> EmployeePayrollDetails { get; set; }
        public IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }
        public IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> EmployeePayrollDetailsEntitlementAccrual { get; set; }
        public IDictionary<int, ILinkedPayrollCategoryMapProjection> LinkedPayrollCategoryMap { get; set; }
        public bool StpPhaseStatus { get; set; }
        public IUICompanyFileLicence Licence { get; set; }
    }
}
