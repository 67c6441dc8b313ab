using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The employer superannuation payroll categories of the company file.</summary>
    public interface IIntSuperannuationExpensePayrollCategoryService : IIntBusinessObjectService<ISuperannuationExpensePayrollCategory>
    {
    }
}
