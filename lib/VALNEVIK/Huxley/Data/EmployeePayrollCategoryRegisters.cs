using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayrollCategoryRegisters : IEmployeePayrollCategoryRegisters
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int CardId { get; set; }
        public int PayrollCategoryId { get; set; }
        public int PayrollYear { get; set; }
        public IList<decimal> MonthAmounts { get; set; } = new List<decimal>();
    }
}
