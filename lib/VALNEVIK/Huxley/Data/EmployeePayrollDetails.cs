using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An employee's payroll details: the payroll categories the employee is paid by, and those whose amount is entered on each pay.</summary>
    public class EmployeePayrollDetails : IEmployeePayrollDetailsLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int EmployeeId { get; set; }
        public int? TerminationDetailsId { get; set; }
        public List<int> PayrollCategoryIds { get; set; } = new List<int>();
        public List<int> UserDefinedPayrollCategoryIds { get; set; } = new List<int>();
    }
}
