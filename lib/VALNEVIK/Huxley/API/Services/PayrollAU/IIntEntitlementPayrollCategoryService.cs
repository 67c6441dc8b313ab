/*
 * Internal entitlement category service that joins the internal and public category contracts and
 * also lists its validation rules as business rule descriptors.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The leave (entitlement) payroll categories of the company file.</summary>
    public interface IIntEntitlementPayrollCategoryService : IIntBusinessObjectService<IEntitlementPayrollCategory>, IEntitlementPayrollCategoryService
    {
        IEnumerable<IBusinessRuleDescriptor> GetValidationRules();
    }
}
