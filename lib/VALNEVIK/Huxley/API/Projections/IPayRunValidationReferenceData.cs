/*
 * The records a pay run is checked against, each dictionary keyed by int id, plus company
 * preferences, the pay run itself, payroll settings and the licence. Unlike the pay run reference
 * container, every member is settable, so the holder is filled in piece by piece and nothing here
 * checks that all parts are set before use.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What pay runs and the employees' pays are checked against: the records they name, by id.</summary>
    public interface IPayRunValidationReferenceData
    {
        IDictionary<int, ICategoryValidationProjection> Categories { get; set; }
        IDictionary<int, ICardValidationProjection> Cards { get; set; }
        IDictionary<int, IJobValidationProjection> Jobs { get; set; }
        IDictionary<int, IAccountValidationProjection> Accounts { get; set; }
        IDictionary<int, ICustomListValueValidationProjection> CustomListValues { get; set; }
        IDictionary<int, IEmploymentClassificationValidationProjection> EmploymentClassifications { get; set; }
        ICompanyPreferencesProjection CompanyPreferences { get; set; }
        IPayRun PayRun { get; set; }
        IPayrollSettings PayrollSettings { get; set; }
        IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; set; }
        /// <summary>
        /// Holds the validation projection of employee details, a different type from the
        /// container's IEmployeePayrollDetailProjection, so one cannot be passed for the other.
        /// </summary>
        IDictionary<int, IEmployeePayrollDetailValidationProjection> EmployeePayrollDetails { get; set; }
        IDictionary<int, IPayrollCategoryProjection> PayrollCategories { get; set; }
        bool StpPhaseStatus { get; set; }
        IUICompanyFileLicence Licence { get; set; }
    }
}
