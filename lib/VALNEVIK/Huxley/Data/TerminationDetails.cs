using System;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>When and how an employee's employment ended; the employee's payroll details link it by TerminationDetailsId.</summary>
    public class TerminationDetails : ITerminationDetails
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public DateTime? TerminationDate { get; set; }
        public EmployeeTerminationMethod TerminationMethod { get; set; }
    }
}
