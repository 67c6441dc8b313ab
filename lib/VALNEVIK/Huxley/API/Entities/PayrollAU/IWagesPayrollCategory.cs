using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A kind of wages an employee is paid, such as base hourly or overtime.</summary>
    public interface IWagesPayrollCategory : IAggregateRoot
    {
    }
}
