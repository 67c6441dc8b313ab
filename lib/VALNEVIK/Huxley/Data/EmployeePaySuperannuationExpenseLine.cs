/*
 * An employer superannuation pay line: its category id is an alias for the base line's payroll
 * category, and it carries an expense account id.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An employer superannuation line of a pay.</summary>
    public class EmployeePaySuperannuationExpenseLine : EmployeePayLine, IEmployeePaymentTemplateSuperannuationExpenseLine
    {
        [JsonIgnore]
        public int SuperannuationExpensePayrollCategoryId
        {
            get { return PayrollCategoryId; }
            // Assigning the id here also stamps Type as Superannuation.
            set { PayrollCategoryId = value; Type = PayrollCategoryType.Superannuation; }
        }

        public int ExpenseAccountId { get; set; }
    }
}
