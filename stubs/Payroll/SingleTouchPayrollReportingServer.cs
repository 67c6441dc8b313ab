// Stand-in for the tax office's single touch payroll reporting server, which can't be reached
// here: nothing is lodged, and every report is refused as not lodged.
using System.Collections.Generic;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.Services.Entities
{
    public static class SingleTouchPayrollReportingServer
    {
        public static void Lodge(string authToken, IEnumerable<int> payEventIds)
        {
            throw new HuxleySingleTouchPayrollServiceException("Not lodged: the single touch payroll reporting server cannot be reached.");
        }

        public static List<VALNEVIK.Huxley.API.Entities.PayrollAU.IPayrunValidationError> ValidatePayEvent(string authToken, System.Guid payRunId, IEnumerable<int> employeeIds)
        {
            throw new HuxleySingleTouchPayrollServiceException("The single touch payroll reporting server cannot be reached.");
        }

        public static List<VALNEVIK.Huxley.API.Core.Validation.IValidationResult> Declare(string authToken, System.Guid payRunId, string declarerName, string userRole)
        {
            throw new HuxleySingleTouchPayrollServiceException("Not declared: the single touch payroll reporting server cannot be reached.");
        }

        public static VALNEVIK.Huxley.API.Enums.Payroll.StpPayRunStatus GetPayRunStatus(string authToken, System.Guid payRunId)
        {
            throw new HuxleySingleTouchPayrollServiceException("The single touch payroll reporting server cannot be reached.");
        }

        public static bool IsPreviousBmsIdReady(string authToken)
        {
            throw new HuxleySingleTouchPayrollServiceException("The single touch payroll reporting server cannot be reached.");
        }
    }
}
