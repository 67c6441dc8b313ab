using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Limits a readiness check to some employees.</summary>
    public interface ISingleTouchPayrollReadinessCheckFilter
    {
        IEnumerable<int> EmployeeIds { get; }
    }
}
