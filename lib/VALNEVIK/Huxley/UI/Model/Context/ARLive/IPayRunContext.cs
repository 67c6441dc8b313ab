/*
 * Defines the operations the pay run screens use on top of the shared UI context. These are
 * getting or initiating a container, starting a run with timesheets, and executing it for a set of
 * templates. They also save, load or delete the in-progress pay run document, and check, validate
 * and send STP data with an auth token.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public interface IPayRunContext : IUIContext
    {
        void AddPayrollCategories(int employeePayrollDetailId, int[] payrollCategoryIds);
        IPayRunContainer GetContainerObject();
        IPayRunContainer InitiatePayRun(IPayRunParameters parameters);
        PayRunStartResult StartPayRun(IPayRunParameters parameters, List<ITimesheetEntryCalculationProjection> timesheets);
        /// <summary>
        /// The caller supplies the run's id, record time and memo, and the return carries
        /// validation results.
        /// </summary>
        IEnumerable<IValidationResult> ExecutePayRun(IEnumerable<IEmployeePaymentTemplate> templates, DateTime recordedAt, string memo, Guid payRunId, bool isNotAdjustment);
        IEnumerable<ProcessPayrollResults> PayRunSummary { get; }
        bool HasActivePayRun { get; }
        bool IsStpRegistered { get; }
        void LoadTimeSheets(IPayRunParameters parameters);
        void DeletePayRunDocument();
        void LoadPayRunDocument();
        void ResetSavedPayRunDocumentParameters();
        void ResetHasActivePayrun();
        SendPayEventsResult SendAllPayEvents(string authToken);
        void RebuildEmployeePayrollTemplates();
        void SavePayRunDocument(int[] employeeIds);
        bool CheckAdjustmentRequired();
        /// <summary>
        /// Takes isAdjustment where ExecutePayRun takes isNotAdjustment, so the two flags have
        /// opposite sense for the same run.
        /// </summary>
        IEnumerable<IPayrunValidationError> PayrunDataValidationForStp(IEnumerable<IEmployeePaymentTemplate> templates, IPayRunContainer container, DateTime dateOccurred, string authToken, Guid payRunId, bool isAdjustment);
        IEnumerable<IValidationResult> ValidatePayrunForStp(ISingleTouchPayrollReadinessCheckFilter filter);
    }
}
