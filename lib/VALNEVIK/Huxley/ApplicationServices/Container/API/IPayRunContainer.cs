using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the pay run screens show: the pay run, its parameters, the employees' pays, the records they are worked out with, and what the launch checks.</summary>
    public interface IPayRunContainer
    {
        IPayRun PayRun { get; }
        IPayRunParameters PayRunParameters { get; }
        bool HasActivePayrun { get; }
        IList<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; }
        PayrollSetupStatus PayrollSetupStatus { get; }
        int? ActivePayRunOldStack { get; }
        IPayRun ActivePayRunOldStackParameters { get; }
        bool IsLaunchSuperRateChangeAssistant { get; }
        IPayRun SavedPayRunDocumentParameters { get; set; }
        List<IPayrollTimesheetSummary> PayrollTimesheetSummaries { get; set; }
        IPayRunReferenceDataContainer ReferenceDataContainer { get; }
        IPayRunUIOnlyData PayRunUIOnlyData { get; }
        bool NeedCheckSGAmountForUnderEighteenEmployee { get; }
    }
}
