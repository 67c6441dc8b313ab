/*
 * Carries a pay run, an employee payment template and the pay run reference data container
 * together. Each is set once in the constructor and has only a private setter.
 */
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class ProcessPayrollArgs
    {
        /// <summary>
        /// The template argument is stored as EmployeePaymentTemplate, and no argument is checked
        /// for null.
        /// </summary>
        public ProcessPayrollArgs(IPayRun payRun, IEmployeePaymentTemplate template, IPayRunReferenceDataContainer referenceData)
        {
            PayRun = payRun;
            ReferenceData = referenceData;
            EmployeePaymentTemplate = template;
        }

        public IPayRun PayRun { get; private set; }
        public IEmployeePaymentTemplate EmployeePaymentTemplate { get; private set; }
        public IPayRunReferenceDataContainer ReferenceData { get; private set; }
    }
}
