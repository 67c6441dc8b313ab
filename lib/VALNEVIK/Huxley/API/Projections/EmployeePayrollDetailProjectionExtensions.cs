using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.API.Projections
{
    public static class EmployeePayrollDetailProjectionExtensions
    {
        /// <summary>The payroll details keyed by their employees' ids instead of their own.</summary>
        public static IDictionary<int, IEmployeePayrollDetailProjection> ToDictionaryAsEmployeeId(this IDictionary<int, IEmployeePayrollDetailProjection> details)
        {
            return details.Values.ToDictionary(d => d.EmployeeId);
        }
    }
}
