using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>When and how an employee's employment ended.</summary>
    public interface ITerminationDetails : IBusinessObject
    {
        DateTime? TerminationDate { get; set; }
        EmployeeTerminationMethod TerminationMethod { get; set; }
    }
}
