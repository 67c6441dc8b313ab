using System.Collections.Generic;
using System.Linq;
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

        /// <summary>The payroll category of a line of a pay, by the kind of line; null for a line of no category.</summary>
        public static int? GetPayrollCategoryIdFromEmployeePaymentTemplateLine(this IEmployeePaymentTemplateLineBase line)
        {
            return (line as IEmployeePaymentTemplateLine)?.PayrollCategoryId
                ?? (line as IEmployeePaymentTemplateHourlyWagesLine)?.HourlyWagesPayrollCategoryId
                ?? (line as IEmployeePaymentTemplateDeductionLine)?.DeductionPayrollCategoryId
                ?? (line as IEmployeePaymentTemplateTaxLine)?.TaxPayrollCategoryId
                ?? (line as IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine)?.SuperannuationDeductionBeforeTaxPayrollCategoryId
                ?? (line as IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine)?.SuperannuationDeductionAfterTaxPayrollCategoryId
                ?? (line as IEmployeePaymentTemplateSuperannuationExpenseLine)?.SuperannuationExpensePayrollCategoryId
                ?? (line as IEmployeePaymentTemplateExpenseLine)?.ExpensePayrollCategoryId
                ?? (line as IEmployeePaymentTemplateEntitlementLine)?.EntitlementPayrollCategoryId;
        }

        /// <summary>The payroll categories the pay has lines of.</summary>
        public static IList<int> GetEmployeePaymentTemplateCategoryIds(this IEmployeePaymentTemplate template)
        {
            return template.Lines.Select(l => l.GetPayrollCategoryIdFromEmployeePaymentTemplateLine()).Where(id => id.HasValue).Select(id => id.Value).ToList();
        }

        /// <summary>What the employee is paid from the pay's lines.</summary>
        public static decimal CalculatedNetAmount(this IEmployeePaymentTemplate template)
        {
            return PayCalculator.NetPay(template.Lines);
        }
    }
}
