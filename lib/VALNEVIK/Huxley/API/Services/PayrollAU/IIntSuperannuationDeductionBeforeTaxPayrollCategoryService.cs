using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The salary sacrifice superannuation payroll categories of the company file.</summary>
    public interface IIntSuperannuationDeductionBeforeTaxPayrollCategoryService : IIntBusinessObjectService<ISuperannuationDeductionBeforeTaxPayrollCategory>, ISuperannuationDeductionBeforeTaxPayrollCategoryService
    {
    }
}
