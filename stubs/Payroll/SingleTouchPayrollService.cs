// Stand-in for the payroll reporting server's pay event status service, which can't be reached
// here: every question of a reported pay run's status fails as unreachable.
using System;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    public class SingleTouchPayrollService : ISingleTouchPayrollService
    {
        public Tuple<bool, Guid?> GetIsLatestPayRunHasErrors(string stpPayEventStatusUrl, string authToken, int count, Guid? dataFileId)
        {
            throw new HuxleySingleTouchPayrollServiceException("The payroll reporting server cannot be reached.");
        }

        public bool GetShouldShowATOErrorAlert(string stpPayEventStatusUrl, string authToken, Guid? dataFileId, Guid? payRunId)
        {
            throw new HuxleySingleTouchPayrollServiceException("The payroll reporting server cannot be reached.");
        }
    }
}
