using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The deduction payroll categories of the company file.</summary>
    public interface IIntDeductionPayrollCategoryService : IIntBusinessObjectService<IDeductionPayrollCategory>, IDeductionPayrollCategoryService
    {
    }
}
