/*
 * Backs the Single Touch Payroll readiness check view. It runs the readiness check, optionally
 * filtered, and turns the validation errors into employee, employer and payroll category summary
 * rows shown through a binding list. A filter and a set of results gathered beforehand can arrive
 * through the view's two parameters. On the filtered path, those pre-run results are returned once
 * instead of calling the service and are then discarded, so later reruns query the context again.
 * The check method reports back whether the form should close: it closes after a clean check, and
 * after a service failure unless the user pressed the rerun button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.SingleTouchPayroll;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll
{
    public class SingleTouchPayrollReadinessCheckController : BaseControllerBusinessObject<IPresentationPayrollService, IEmployeePaymentEventSummary, UIEmployeePaymentEventSummary>
    {
        /// <summary>
        /// When null, every check is unfiltered.
        /// </summary>
        private ISingleTouchPayrollReadinessCheckFilter _filter;
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Results handed in by the opener; they are consumed once by the filtered check and then
        /// cleared.
        /// </summary>
        private IList<IValidationResult> PreRunResult { get; set; }

        public SingleTouchPayrollReadinessCheckController() : this(new MessageBoxAlert())
        {
            // Only this constructor starts with an empty list; the internal constructor leaves it
            // null until OnAfterInitializedController assigns it.
            PreRunResult = new List<IValidationResult>();
        }

        internal SingleTouchPayrollReadinessCheckController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            if (EntInfo.Parameters != null)
            {
                // Parameters are used only when there are exactly two of them; slot 0 may hold a
                // filter and slot 1 the pre-run results, and any other count is ignored.
                if (EntInfo.Parameters.Count() == 2)
                {
                    if (EntInfo.Parameters[0] is ISingleTouchPayrollReadinessCheckFilter)
                    {
                        this._filter = EntInfo.Parameters[0] as ISingleTouchPayrollReadinessCheckFilter;
                    }
                    if (EntInfo.Parameters[1] is IEnumerable<IValidationResult>)
                    {
                        PreRunResult = EntInfo.Parameters[1] as IList<IValidationResult>;
                    }
                }
            }
        }
        public new ISingleTouchPayrollReadinessCheckContext Context
        {
            get { return (ISingleTouchPayrollReadinessCheckContext)base.Context; }
        }
        private IEnumerable<IValidationResult> DoReadinessCheck()
        {
            // Pre-run results are only consulted on the filtered path; with no filter, each call
            // asks the context for a fresh check.
            return _filter == null
                ? Context.DoReadinessCheck()
                : DoReadinessCheckWithFilter();
        }
        private IEnumerable<IValidationResult> DoReadinessCheckWithFilter()
        {
            // With nothing pre-run, the context runs the filtered check.
            if (!PreRunResult.Any())
                return Context.DoFilteredReadinessCheck(_filter);

            // The results are copied before Clear, so the caller keeps them while the next call
            // falls through to a real filtered check.
            var results = PreRunResult.ToList();
            PreRunResult.Clear();
            return results;
        }

        public bool PerformReadinessCheckAndReturnIfFormShouldClose(bool initiatedFromRerunButton)
        {
            bool shouldHideForm = false;
            try
            {
                List<IValidationResult> results;
                using (Context.Presenter.CreateWaitAnimation(""))
                {
                    // ToList evaluates the check once, inside the wait animation, so the later Any
                    // and IsEmpty calls do not rerun it.
                    results = DoReadinessCheck().ToList();
                }

                // Summaries are rebuilt only when at least one result has this error code; results
                // that only carry other codes neither refresh the grid nor count as success, and
                // the form stays open.
                if (results.Any(r => (PayrollServiceError)r.Code == PayrollServiceError.PayrollReadinessCheckValidationError))
                {
                    // The list is cleared in place rather than replaced, so bindings keep pointing
                    // at the same list.
                    ReadinessOutputSummaries.Clear();
                    foreach (var validationResult in results)
                    {
                        if (validationResult.Parameters != null && validationResult.Parameters.Any()
                            && (PayrollServiceError)validationResult.Code == PayrollServiceError.PayrollReadinessCheckValidationError)
                        {
                            // Only the first parameter of each result is inspected; anything that
                            // is not readiness error parameters is skipped.
                            var error = validationResult.Parameters[0] as IStpReadinessCheckErrorParams;

                            if (error != null)
                            {
                                // The three type tests are independent, so one error object is
                                // matched against each kind separately rather than as a single
                                // choice.
                                if (error is StpReadinessCheckEmployeeErrorParams employeeError)
                                    ReadinessOutputSummaries.Add(new UIStpEmployeeReadinessSummary(employeeError.Name,
                                                                                                   employeeError.ToString(),
                                                                                                   employeeError.Error,
                                                                                                   employeeError.Kind,
                                                                                                   employeeError.CardId));

                                if (error is StpReadinessCheckEmployerErrorParams employerError)
                                    ReadinessOutputSummaries.Add(new UIStpEmployerReadinessSummary(employerError.ToString(),
                                                                                                   employerError.Error,
                                                                                                   employerError.Kind));

                                if (error is StpReadinessCheckPayrollCategoryErrorParams payrollCategoryError)
                                    ReadinessOutputSummaries.Add(new UIStpPayrollCategoryReadinessSummary(payrollCategoryError.Id,
                                                                                                          payrollCategoryError.ToString(),
                                                                                                          payrollCategoryError.Error,
                                                                                                          payrollCategoryError.Kind,
                                                                                                          payrollCategoryError.PayrollCategoryGroupType,
                                                                                                          payrollCategoryError.CategoryName));
                            }
                        }
                    }
                }
                else if (results.IsEmpty())
                {
                    // No results means the data passed; a success message is shown and the form is
                    // told to close.
                    _messageBoxAlert.Show(MessageBoxAlertType.Info, Languages.SingleTouchPayroll_DataCheck_Success_Message, Languages.Generic_Nice_One_Exclamation, MessageBoxAlertButtons.Cancel, null, Languages.Generic_Done, null);
                    shouldHideForm = true;
                }
            }
            catch (HuxleySingleTouchPayrollReadinessCheckServiceException)
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.SingleTouchPayroll_DataCheck_Error_Message, Languages.SingleTouchPayroll_DataCheck_Error_Title, MessageBoxAlertButtons.Cancel, null, Languages.ButtonTextGotIt, null);
                // A service failure keeps the form open after a rerun, but closes it when this is
                // the first check after opening.
                shouldHideForm = !initiatedFromRerunButton;
            }

            return shouldHideForm;
        }

        public UISuperannuationPayrollCategorySummary GetUISuperannuationPayrollCategorySummaryById(string id)
        {
            // Convert.ToInt32 turns a null id into 0 and throws for text that is not a number.
            var idAsInt = Convert.ToInt32(id);
            var summary = ObjectService.GetSuperannuationPayrollCategorySummary().FirstOrDefault(x => x.Id == idAsInt);

            // Returns null when no superannuation category has that id; otherwise it wraps the
            // match for the UI.
            return summary is null ? null : new UISuperannuationPayrollCategorySummary(summary);
        }

        /// <summary>
        /// Created on first use as a BindingList and never replaced afterwards.
        /// </summary>
        public IList<IUIStpReadinessSummary> ReadinessOutputSummaries
        {
            get
            {
                if (_readinessOutput == null)
                    _readinessOutput = new BindingList<IUIStpReadinessSummary>();  // This is set up this way because if we apply something like sorting to the underlying BindingList, then reassign the reference
                                                                                   // the controller can no longer reference said list.  The solution is to make sure the underlying reference never changes by using something like clearall/addrange
                return _readinessOutput;
            }
        }

        /// <summary>
        /// Backing field; reached only through ReadinessOutputSummaries.
        /// </summary>
        private IList<IUIStpReadinessSummary> _readinessOutput;
    }
}
