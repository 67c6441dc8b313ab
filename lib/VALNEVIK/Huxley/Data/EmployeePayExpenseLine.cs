/*
 * An expense pay line whose category id is an alias of PayrollCategoryId and which adds an expense
 * account.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An employer expense line of a pay.</summary>
    public class EmployeePayExpenseLine : EmployeePayLine, IEmployeePaymentTemplateExpenseLine
    {
        [JsonIgnore]
        public int ExpensePayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Setting the alias also tags the line as Expense.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Expense; }
        }

        /// <summary>
        /// Held apart from the base AccountId; EmployeePayLine.From copies both from a template
        /// line.
        /// </summary>
        public int ExpenseAccountId { get; set; }
    }
}
