/*
 * Carries one pay run's state between the pay run screens and services: the run, its parameters,
 * the employee templates, timesheet summaries, reference data and setup flags. It is also its own
 * UI-only data, so PayRunUIOnlyData hands back this same object, and changes through either view
 * land in one place.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class PayRunContainer : IPayRunContainer, IPayRunUIOnlyData
    {
        public IPayRun PayRun { get; set; }
        public IPayRunParameters PayRunParameters { get; set; }
        public bool HasActivePayrun { get; set; }
        public IList<IEmployeePaymentTemplate> EmployeePaymentTemplates { get; set; }
        public PayrollSetupStatus PayrollSetupStatus { get; set; }
        public int? ActivePayRunOldStack { get; set; }
        public IPayRun ActivePayRunOldStackParameters { get; set; }
        public bool IsLaunchSuperRateChangeAssistant { get; set; }
        public IPayRun SavedPayRunDocumentParameters { get; set; }
        public List<IPayrollTimesheetSummary> PayrollTimesheetSummaries { get; set; }
        public IPayRunReferenceDataContainer ReferenceDataContainer { get; set; }
        public IPayRunUIOnlyData PayRunUIOnlyData => this;
        public IEnumerable<int> CheckedEmployeeIds { get; set; }
        public bool NeedCheckSGAmountForUnderEighteenEmployee { get; set; }
    }
}
