using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The checks and clearing done before a pay run opens.</summary>
    public interface IProcessPayrollContainerService : IServiceBase
    {
        bool GetIsStpPreviousBmsIdReady(string idamAccessToken);
        void DeletePayRun(int payRunId);
    }
}
