/*
 * Entitlement payroll categories, using only the shared business object calls.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    public interface IEntitlementPayrollCategoryService : IBusinessObjectService<IEntitlementPayrollCategory>
    {
    }
}
