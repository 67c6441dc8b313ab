/*
 * Lets the banking details screen store an employee's pay method and int-keyed payment
 * allocations, on top of the shared UI context.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public interface IBankingDetailsTemplateContext : IUIContext
    {
        void UpdateEmployeePaymentDetails(int employeeId, PayMethod payMethod, IDictionary<int, IEmployeePaymentTemplateAllocation> allocations);
    }
}
