using VALNEVIK.Huxley.API.Services.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>What closing a payroll year starts from: the payroll settings, the pay run in progress, and whether the file has payroll history.</summary>
    public class CloseAPayrollYearContainer
    {
        public IPayrollSettings PayrollSettings { get; set; }
        public PayRunStatus PayRunStatus { get; set; }
        public bool HasEvents { get; set; }
        public bool HasRegisters { get; set; }
    }
}
