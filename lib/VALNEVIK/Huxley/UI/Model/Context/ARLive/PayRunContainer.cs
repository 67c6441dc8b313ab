using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>What the pay run screens show: the pay run, its parameters, the employees' pays and what the launch checks.</summary>
    public class PayRunContainer
    {
        public IPayRun PayRun { get; set; }
        public IPayRunParameters PayRunParameters { get; set; }
        public bool HasActivePayrun { get; set; }
        public IEnumerable<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }
        public PayrollSetupStatus PayrollSetupStatus { get; set; }
        public int? ActivePayRunOldStack { get; set; }
        public IPayRun ActivePayRunOldStackParameters { get; set; }
        public bool IsLaunchSuperRateChangeAssistant { get; set; }
        public IPayRun SavedPayRunDocumentParameters { get; set; }
        public List<IPayrollTimesheetSummary> PayrollTimesheetSummaries { get; set; }
    }
}
