using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.API.Extensions
{
    public static class EmployeePaymentTemplateExtensions
    {
        /// <summary>Adds an empty part of the pay, to a bank account not yet given, under the key.</summary>
        public static IEmployeePaymentTemplateAllocation AddEmployeePaymentTemplateAllocation(this IDictionary<int, IEmployeePaymentTemplateAllocation> allocations, int key)
        {
            var allocation = new EmployeePaymentTemplateAllocation();
            allocations.Add(key, allocation);
            return allocation;
        }

        /// <summary>What the employee is paid from the pay's lines.</summary>
        public static decimal CalculatedNetAmount(this IEmployeePaymentTemplate template)
        {
            return PayCalculator.NetPay(template.Lines);
        }
    }
}
