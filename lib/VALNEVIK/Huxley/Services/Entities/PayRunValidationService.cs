using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The checks of a pay run's parameters.</summary>
    public class PayRunValidationService : IPayRunValidationService
    {
        public PayRunValidationService(CompanyFileDatabase database)
        {
        }

        /// <summary>Leave in advance pays at least one pay period of leave, on top of zero or more standard pay periods.</summary>
        public IEnumerable<IValidationResult> Validate(IPayRunLeaveInAdvance leaveInAdvance, IPayRunValidationReferenceData referenceData)
        {
            if (leaveInAdvance.LeaveInAdvancePeriod < 1)
            {
                yield return new ValidationResult(Severity.Error, nameof(leaveInAdvance.LeaveInAdvancePeriod), Languages.PayRunLeaveInAdvance_PeriodRequired, 0, leaveInAdvance);
            }
            if (leaveInAdvance.StandardPayPeriod < 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(leaveInAdvance.StandardPayPeriod), Languages.PayRunLeaveInAdvance_StandardPeriodNegative, 0, leaveInAdvance);
            }
        }
    }
}
