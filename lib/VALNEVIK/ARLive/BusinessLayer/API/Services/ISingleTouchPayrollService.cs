using System;

namespace VALNEVIK.ARLive.BusinessLayer.API.Services
{
    /// <summary>What the payroll reporting server says of the pay runs reported.</summary>
    public interface ISingleTouchPayrollService
    {
        Tuple<bool, Guid?> GetIsLatestPayRunHasErrors(string stpPayEventStatusUrl, string authToken, int count, Guid? dataFileId);
        bool GetShouldShowATOErrorAlert(string stpPayEventStatusUrl, string authToken, Guid? dataFileId, Guid? payRunId);
    }
}
