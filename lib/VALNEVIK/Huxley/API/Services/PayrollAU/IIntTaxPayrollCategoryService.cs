using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax payroll categories of the company file.</summary>
    public interface IIntTaxPayrollCategoryService : IIntBusinessObjectService<ITaxPayrollCategory>
    {
    }
}
