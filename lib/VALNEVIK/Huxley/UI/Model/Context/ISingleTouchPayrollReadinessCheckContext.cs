/*
 * Contract that runs the STP readiness check, either in full or narrowed by a filter, returning
 * validation results either way.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ISingleTouchPayrollReadinessCheckContext : IUIContext
    {
        IEnumerable<IValidationResult> DoReadinessCheck();
        IEnumerable<IValidationResult> DoFilteredReadinessCheck(ISingleTouchPayrollReadinessCheckFilter filter);
    }
}
