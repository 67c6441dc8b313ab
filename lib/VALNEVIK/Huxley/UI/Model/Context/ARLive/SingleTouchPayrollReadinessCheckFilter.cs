using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>A readiness check of the employees and payroll categories of a pay run.</summary>
    public class SingleTouchPayrollReadinessCheckFilter : ISingleTouchPayrollReadinessCheckFilter
    {
        public IEnumerable<int> EmployeeIds { get; set; }
        public List<int> PayrollCategoryIds { get; set; }
    }
}
