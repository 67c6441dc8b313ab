using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Holds a deduction payroll category with the category lists it can draw on, a new exemption
    /// reference and the employee ids to link or unlink.
    /// </summary>
    public class DeductionPayrollCategoryContainer : IDeductionPayrollCategoryContainer
    {
        public IDeductionPayrollCategory DeductionPayrollCategory { get; set; }
        /// <summary>
        /// This and the next four collections start empty.
        /// </summary>
        public IEnumerable<IPayrollCategory> WagesPayrollCategory { get; set; } = new List<IPayrollCategory>();
        public IEnumerable<IPayrollCategory> WagesGroupPayrollCategory { get; set; } = new List<IPayrollCategory>();
        public IEnumerable<IPayrollCategory> LimitPayrollCategory { get; set; } = new List<IPayrollCategory>();
        public IEnumerable<IPayrollCategory> LimitGroupPayrollCategory { get; set; } = new List<IPayrollCategory>();
        public IBasicPayrollCategoryRef NewDeductionExemptPayrollCategoryRef { get; set; }
        public IEnumerable<IPayrollCategory> AllAllowableExemptions { get; set; } = new List<IPayrollCategory>();
        /// <summary>
        /// This and RemoveLinkedEmployees start null, unlike the lists above, so check them before
        /// use.
        /// </summary>
        public List<int> AddLinkedEmployees { get; set; }
        public List<int> RemoveLinkedEmployees { get; set; }
    }
}
