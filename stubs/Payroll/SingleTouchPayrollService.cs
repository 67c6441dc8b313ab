// Working replacement of the payroll reporting server's pay event status service: it answers from
// the pay events that the reporting server's replacement kept (stubs/Payroll/SingleTouchPayrollReportingServer.cs).
// It takes only tokens the sign-in stand-in issued. The replacement lodges every pay event it is
// sent, so none of its pay runs has errors.
using System;
using System.Linq;
using VALNEVIK.ARLive.BusinessLayer.API.Services;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.ARLive.BusinessLayer.Implementation.Services.SingleTouchPayroll
{
    public class SingleTouchPayrollService : ISingleTouchPayrollService
    {
        /// <summary>Whether one of the file's latest pay runs lodged has errors, and the latest of them.</summary>
        public Tuple<bool, Guid?> GetIsLatestPayRunHasErrors(string stpPayEventStatusUrl, string authToken, int count, Guid? dataFileId)
        {
            Check(authToken);
            var latest = SingleTouchPayrollReportingServer.Lodgements().Where(l => l.DataFileId == dataFileId).OrderByDescending(l => l.Lodged).Select(l => l.PayRunId).Distinct().Take(count).ToList();
            return Tuple.Create(false, latest.Count == 0 ? (Guid?)null : latest[0]);
        }

        /// <summary>The tax office's errors alert is shown for a pay run lodged with errors.</summary>
        public bool GetShouldShowATOErrorAlert(string stpPayEventStatusUrl, string authToken, Guid? dataFileId, Guid? payRunId)
        {
            Check(authToken);
            return GetIsLatestPayRunHasErrors(stpPayEventStatusUrl, authToken, int.MaxValue, dataFileId).Item1;
        }

        private static void Check(string authToken)
        {
            if (!OnlineServerFolder.Accepts(authToken))
            {
                throw new HuxleySingleTouchPayrollServiceException("The sign-in was not accepted by the payroll reporting server.");
            }
        }
    }
}
