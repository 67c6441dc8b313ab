/*
 * Stores after-tax superannuation deduction payroll categories. Everything is inherited from
 * PayrollCategoryStoreService; this class only fixes the interface and record types.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SuperannuationDeductionAfterTaxPayrollCategoryService : PayrollCategoryStoreService<ISuperannuationDeductionAfterTaxPayrollCategory, SuperannuationDeductionAfterTaxPayrollCategory>, IIntSuperannuationDeductionAfterTaxPayrollCategoryService
    {
        public SuperannuationDeductionAfterTaxPayrollCategoryService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
