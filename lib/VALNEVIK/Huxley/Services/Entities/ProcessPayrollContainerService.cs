/*
 * Serves the pay run screen. One call passes a question straight to the payroll reporting server,
 * and the other deletes a pay run and stops it being the active run.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Services.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Whether the payroll reporting server knows the file's earlier payroll software id (asked of that server), and the deleting of a left-over pay run.</summary>
    public class ProcessPayrollContainerService : IProcessPayrollContainerService
    {
        private readonly CompanyFileDatabase _database;

        public ProcessPayrollContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool GetIsStpPreviousBmsIdReady(string idamAccessToken)
        {
            return SingleTouchPayrollReportingServer.IsPreviousBmsIdReady(idamAccessToken);
        }

        public void DeletePayRun(int payRunId)
        {
            var payRun = _database.Table<PayRun>().FirstOrDefault(p => p.Id == payRunId);
            if (payRun != null)
            {
                _database.Table<PayRun>().Remove(payRun);
            }
            var settings = _database.Table<PayrollSettings>().FirstOrDefault();
            // This check runs even when no pay run with that id was found, so a settings row still
            // pointing at that id is cleared; both changes are committed by the single Save.
            if (settings?.ActivePayRunId == payRunId)
            {
                settings.ActivePayRunId = null;
            }
            _database.Save();
        }
    }
}
