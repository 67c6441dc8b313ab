using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Employees' payment summary details, such as the ETP details of a termination pay.</summary>
    public interface IIntEmployeePaymentSummaryService : IServiceBase
    {
        IEtpDetails GetNewEtpInformation();
    }
}
