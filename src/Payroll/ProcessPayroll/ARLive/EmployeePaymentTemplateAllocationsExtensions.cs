/*
 * Builds a new dynamic payment template allocation with blank banking details, stores it in the
 * caller's dictionary under the given key, and returns it so the caller can fill it in.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public static class EmployeePaymentTemplateAllocationsExtensions
    {
        public static IEmployeePaymentTemplateAllocation AddEmployeePaymentTemplateAllocation(this IDictionary<int, IEmployeePaymentTemplateAllocation> employeePaymentTemplateAllocations, int key)
        {
            IEmployeePaymentTemplateAllocation employeePaymentTemplateAllocation = ARLiveDynamicType<IEmployeePaymentTemplateAllocation>.NewInstance();
            // Banking details are attached before returning, so callers get an allocation whose
            // BankingDetails is not null.
            employeePaymentTemplateAllocation.BankingDetails = ARLiveDynamicType<IBankingDetails>.NewInstance();

            // IDictionary.Add rejects a key already present, so each key must be new.
            employeePaymentTemplateAllocations.Add(key, employeePaymentTemplateAllocation);

            return employeePaymentTemplateAllocation;
        }
    }
}
