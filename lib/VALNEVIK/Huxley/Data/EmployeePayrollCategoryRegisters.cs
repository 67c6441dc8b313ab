/*
 * Totals of one payroll category for one payroll year, one amount per month, starting at twelve
 * zeros.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayrollCategoryRegisters : IEmployeePayrollCategoryRegisters
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int EmployeePayrollDetailsId { get; set; }
        public int PayrollCategoryId { get; set; }
        public int PayrollYear { get; set; }
        /// <summary>
        /// Replace makes Json.NET assign a new list rather than append to the twelve default zeros;
        /// without it, reading twelve stored months would give 24 entries.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<decimal> MonthAmounts { get; set; } = Enumerable.Repeat(0m, 12).ToList();
    }
}
