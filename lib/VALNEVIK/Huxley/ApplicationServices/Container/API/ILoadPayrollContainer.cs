using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What a payroll screen reads first: what payroll still lacks.</summary>
    public interface ILoadPayrollContainer
    {
        PayrollSetupStatus PayrollSetupStatus { get; }
    }
}
