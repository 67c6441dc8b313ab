using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The after-tax superannuation deduction payroll categories of the company file.</summary>
    public interface IIntSuperannuationDeductionAfterTaxPayrollCategoryService : IIntBusinessObjectService<ISuperannuationDeductionAfterTaxPayrollCategory>, ISuperannuationDeductionAfterTaxPayrollCategoryService
    {
    }
}
