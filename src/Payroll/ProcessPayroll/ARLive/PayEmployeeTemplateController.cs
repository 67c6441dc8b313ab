/*
 * Runs the screen for editing one employee's pay inside a pay run. It takes the pay run, the
 * employee's payment template and the reference data from the first controller parameter, and
 * hands that template to the base class in place of a freshly loaded object. When a line's hours
 * or amount is edited, the context recalculates it, HasPerformedRecalculation is raised, and the
 * user may be asked to redo job allocations for lines whose amounts moved. Dialogs for leave
 * tracking, job allocation, pay categories, banking details and recap journals open through the
 * presenter, and their results are written back into the shared template. Saving runs the pay-run
 * aggregate validation here and turns particular validation codes into prompts or blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ARLive.Extensions;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.Utilities.Reflection;
using Severity = VALNEVIK.Huxley.API.Core.Validation.Severity;
using ValidationCodes = VALNEVIK.Huxley.API.Payroll.ValidationCodes;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public partial class PayEmployeeTemplateController : BaseControllerBusinessObject<IPayRunValidationService, IEmployeePaymentTemplate, UIEmployeePaymentTemplate>
    {
        #region private member variables

        /// <summary>
        /// Pay run being processed, set from the controller parameter. It supplies the dates and
        /// period counts for the header and is passed to every context calculation and to
        /// validation.
        /// </summary>
        private IPayRun _payRun;
        /// <summary>
        /// Template supplied with the controller parameter. When it is not null, GetDataObject
        /// returns it, and lines created, replaced or recalculated by this class are changed on its
        /// Lines collection directly.
        /// </summary>
        private IEmployeePaymentTemplate _employeePaymentTemplate;
        /// <summary>
        /// Reference data for the pay run: employee payroll details, linked payroll category maps
        /// and entitlement lookups. It is passed to every calculation, attached to the UI model on
        /// load, and used to build validation reference data.
        /// </summary>
        private IPayRunReferenceDataContainer _referenceData;

        /// <summary>
        /// Every prompt in this class goes through this abstraction, so the second constructor can
        /// supply a different implementation.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// Cached on first read of PaymentMethodList; stays null until then.
        /// </summary>
        private List<KeyValuePair<PaymentMethodEmployee, string>> _paymentMethodList;
        /// <summary>
        /// Cached on first read of PaymentSlipDeliveryStatusList; stays null until then.
        /// </summary>
        private List<KeyValuePair<UIDocumentAction, string>> _paySlipDeliveryStatusList;
        /// <summary>
        /// Cached on first read of AddressNamesList, with the Select entry already removed.
        /// </summary>
        private List<KeyValuePair<AddressNames, string>> _addressNamesList;
        /// <summary>
        /// Re-entrancy guard for OnUIModelPropertyChanged. It is false while an Hours or Amount
        /// recalculation runs, so property changes raised by that recalculation do not start
        /// another one.
        /// </summary>
        private bool _updateUi = true;

        /// <summary>
        /// Null until GetIsStpPhase2File first reads the company property; after that it holds the
        /// cached answer for the controller's lifetime.
        /// </summary>
        private bool? _isStpPhase2File;

        #endregion

        #region construction

        public PayEmployeeTemplateController()
        {
            // Uses the standard message box implementation for all prompts.
            _messageBoxAlert = new MessageBoxAlert();
        }

        /// <summary>
        /// Basic Controller Constructor
        /// </summary>
        internal PayEmployeeTemplateController(IMessageBoxAlert messageBoxAlert)
        {
            // Lets the caller choose the message box implementation that every prompt in this
            // class uses.
            _messageBoxAlert = messageBoxAlert;
        }

        #endregion

        #region save warnings handler

        /// <summary>
        /// Walks the save warnings in order, and the first warning with a handled code decides the
        /// outcome. Cancel on a prompt sets Proceed to false and stops. OK breaks out of the loop,
        /// so at most one prompt is shown per save. A warning whose code is not handled here is
        /// passed over.
        /// </summary>
        public void SaveWarningsHandler(IUIWarningConfirmationEventArgs wcea)
        {
            var validationResults = wcea.Warnings;

            foreach (var result in validationResults)
            {
                // The void-cheque prompt is only shown outside Edit mode. In Edit mode this
                // warning is passed over and the loop goes on to the next warning.
                if (result.SecondaryCode == (int)ValidationCodes.Payroll_PayEmployeeTemplate_VoidPayCheque)
                {
                    if (EntInfo.Mode != EditMode.Edit)
                    {
                        if (_messageBoxAlert.Show(
                            MessageBoxAlertType.Question,
                            Languages.PayrollPayEmployee_VoidPayCheque, MessageBoxAlertButtons.OKCancel) ==
                            System.Windows.Forms.DialogResult.Cancel)
                        {
                            wcea.Proceed = false;
                            return;
                        }

                        break;
                    }
                }

                // Prompts only when DirtyProperties is true, that is, after at least one UI model
                // property change has been seen by OnUIModelPropertyChanged.
                if (result.SecondaryCode == (int)ValidationCodes.PayEmployeeTemplate_NetAmountLessThanTaxFreeThresholdAmount
                    && DirtyProperties)
                {
                    if (_messageBoxAlert.Show(
                        MessageBoxAlertType.Question,
                        Languages.PayrollPayEmployee_VoidPayCheque, MessageBoxAlertButtons.OKCancel) ==
                        System.Windows.Forms.DialogResult.Cancel)
                    {
                        wcea.Proceed = false;
                        return;
                    }

                    break;
                }

                // Non-allocated job warnings show an Information prompt rather than a Question,
                // but OK and Cancel behave as in the other cases.
                if (result.SecondaryCode == (int)ValidationCodes.PayEmployeeTemplate_TransactionHasNonAllocatedJobs)
                {
                    if (_messageBoxAlert.Show(
                        MessageBoxAlertType.Information,
                        Languages.Transaction_NoAllJobNumbersAssigned, MessageBoxAlertButtons.OKCancel) ==
                        System.Windows.Forms.DialogResult.Cancel)
                    {
                        wcea.Proceed = false;
                        return;
                    }

                    break;
                }

                if (result.SecondaryCode == (int)ValidationCodes.EmployeePaymentTemplate_LineAmountAboveLimit)
                {
                    if (_messageBoxAlert.Show(
                        MessageBoxAlertType.Question,
                        Languages.EmployeePaymentTemplate_LineAmountAboveLimit, MessageBoxAlertButtons.OKCancel) ==
                        System.Windows.Forms.DialogResult.Cancel)
                    {
                        wcea.Proceed = false;
                        return;
                    }

                    break;
                }

                // Skipped when the payment method is already PaymentCheque. OK switches the method
                // to PaymentCheque and returns with Proceed left as it was. Cancel stops the save.
                if (this.DataRecord.PaymentMethod != PaymentMethodEmployee.PaymentCheque
                    && result.SecondaryCode
                        == (int)ValidationCodes.EmployeeTemplate_AllDollarAmountsMustBeZeroWhenPaymentTypeIsNone)
                {
                    var response = _messageBoxAlert.Show(
                        MessageBoxAlertType.Question,
                        Languages.Enum_ValidationCodes_EmployeePaymentTemplateLine_CommonRules_DecimalMinValueError,
                        MessageBoxAlertButtons.OKCancel);
                    if (response == System.Windows.Forms.DialogResult.OK)
                    {
                        this.DataRecord.PaymentMethod = PaymentMethodEmployee.PaymentCheque;
                        return;
                    }
                    else
                    {
                        wcea.Proceed = false;
                        return;
                    }
                }
            }
        }

        #endregion

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // The first entity parameter must be a ProcessPayrollArgs. Its pay run, template and
            // reference data feed GetDataObject and every later calculation in this class.
            var entityParameter = EntInfo.GetParameter<ProcessPayrollArgs>(0);
            _payRun = entityParameter.PayRun;
            _employeePaymentTemplate = entityParameter.EmployeePaymentTemplate;
            _referenceData = entityParameter.ReferenceData;
        }

        public override IEmployeePaymentTemplate GetDataObject()
        {
            // When a template came with the parameter, that same object is used instead of one
            // obtained by the base class.
            if (_employeePaymentTemplate != null)
            {
                return _employeePaymentTemplate;
            }

            return base.GetDataObject();
        }

        protected override void OnAfterDataRecordLoaded(UIEmployeePaymentTemplate dataRecord)
        {
            //Set default statement text
            this.SetStatementTextDefault();

            //set ref data onto the UI model
            dataRecord.SetReferenceDataContainer(_referenceData);
            
            base.OnAfterDataRecordLoaded(dataRecord);
        }

        protected override bool SaveViaContainerService
        {
            // Always false for this controller; the base class reads it during save.
            get { return false; }
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(
            IEnumerable<IUIObject> uiObjects)
        {
            // A null collection yields no validation results rather than an exception.
            if (uiObjects == null)
            {
                return Enumerable.Empty<IUIValidationResult>();
            }

            // Single throws unless there is exactly one UIEmployeePaymentTemplate among the
            // objects to save.
            var template = uiObjects.OfType<UIEmployeePaymentTemplate>().Single();

            // Builds validation reference data from this pay run's reference data, so the
            // aggregate rules see the same context as the calculations.
            var iPayRunValidationReferenceData = this.Context.GetPayRunValidationReferenceData(_referenceData, _payRun);

            // Validates the whole template business object, lines included, with a service created
            // through the context.
            var fullTypeValidationResults =
                Context.CreateService<IPayRunValidationService>(false)
                    .ValidateAggregate(template.BusinessObject, iPayRunValidationReferenceData);
            var iuiValidationResults =
                this.Context.AddFullObjectIValidationResultsToUIValidationResults(fullTypeValidationResults);

            return iuiValidationResults;
        }

        #region save over-ride

        /// <summary>
        /// Intercepts two error codes before the base handling. If both are present, only the EFT
        /// one is handled, because it is checked first.
        /// </summary>
        protected override ValidationResult HandleSaveValidationResults(
            IEnumerable<IUIValidationResult> validationResults)
        {
            if (validationResults.Any(
                protoResult => protoResult.Severity == Severity.Error
                    && protoResult.SecondaryCode == (int)ValidationCodes.PayEmployeeTemplate_EmployeeWillBePaidByEFT))
            {
                // The EFT error shows its localised text, then opens the banking details dialog so
                // the user can complete the payment details. Saving is refused either way.
                _messageBoxAlert.Show(
                        MessageBoxAlertType.Warning,
                        ValidationCodes.PayEmployeeTemplate_EmployeeWillBePaidByEFT.GetLocalisedText(Context.ProductProfile));

                LaunchBankingDetails();

                return ValidationResult.Invalid;
            }

            if (validationResults.Any(
                validationResult => validationResult.Severity == Severity.Error
                    && validationResult.SecondaryCode == (int)ValidationCodes.EmployeePaymentTemplateFinancialLineJobAllocation_JobIsAHeaderJob))
            {
                // A job allocation that points at a header job blocks the save after the warning
                // is shown.
                _messageBoxAlert.Show(
                        MessageBoxAlertType.Warning,
                        Languages.Enum_ValidationCodes_EmployeePaymentTemplateFinancialLineJobAllocation_JobIsAHeaderJob,
                        Languages.Enum_ValidationCodes_EmployeePaymentTemplateFinancialLineJobAllocation_JobIsAHeaderJob_Title);
                return ValidationResult.Invalid;
            }

            // Any other result set, including warnings, goes to the base class handling.
            return base.HandleSaveValidationResults(validationResults);
        }

        #endregion

        public void LaunchRecapTransaction()
        {
            // Packs the pay run with the current business object so the context can build a
            // preview journal.
            var container = new PayEmployeeTemplateContainer
                            {
                                PayRun = _payRun,
                                EmployeePaymentTemplate = DataRecord.BusinessObject
                            };

            // The previewed transaction is shown in Preview mode in the recap dialog.
            var transaction = Context.PreviewJournal(container);

            var entInfo = new EntityInfo(
                typeof(UIEmployeePaymentTemplate),
                null,
                EditMode.Preview,
                transaction,
                "Pay Employee",
                UIViewType.RecapTransaction);

            Context.Presenter
                .ShowUIViewDialog(
                UIViewType.PayEmployeeTemplateRecapTransaction,
                entInfo);
        }

        public void LaunchLeaveTrackingInfo(UIEmployeePaymentTemplateHourlyWagesLine hourlyWagesLine)
        {
            // A null line is ignored, so callers may pass a grid selection that might be empty.
            if (hourlyWagesLine == null)
            {
                return;
            }

            // The dialog edits a detached clone. The template keeps the original line until
            // RefreshAfterLeaveTrackingInfoChanged swaps in the edited copy.
            var detachedHourlyWagesLine = ProjectionCloneUtility.Clone(hourlyWagesLine.BusinessObject);
            var leaveTrackingArgs = new LeaveTrackingInfoArgs(
                _payRun.PayPeriodStart,
                _payRun.PayPeriodEnd,
                DataRecord.BusinessObject.EmployeeId,
                DataRecord.Employee.CardName,
                this._referenceData);

            var uiModelArgs = new EntityInfo(
                typeof(UIEmployeePaymentTemplate),
                null,
                EditMode.Edit,
                detachedHourlyWagesLine,
                leaveTrackingArgs);

            // The callback runs when the dialog reports a change; until then the original line in
            // the template is unchanged.
            Context.Presenter.ShowUIViewDialog(UIViewType.LeaveTrackingInfo, uiModelArgs, Context, RefreshAfterLeaveTrackingInfoChanged);
        }

        /// <summary>
        /// Replaces the line for the edited payroll category with the clone returned by the leave
        /// tracking dialog.
        /// </summary>
        private void RefreshAfterLeaveTrackingInfoChanged(UINotificationArgs args)
        {
            // The clone comes back as the first parameter of the notification's entity info.
            var detachedHourlyWagesLine = args.Entity.GetParameter<IEmployeePaymentTemplateHourlyWagesLine>(0);
            int? payrollCategoryId = detachedHourlyWagesLine.GetPayrollCategoryIdFromEmployeePaymentTemplateLine();
            // Single throws if no line, or more than one line, in the UI list has the clone's
            // payroll category id.
            var hourlyWagesLine
                = DataRecord.PaymentTemplateLines.Single(a => a.BusinessObject.GetPayrollCategoryIdFromEmployeePaymentTemplateLine() == payrollCategoryId);
            // Hours are captured before the injection below, so the comparison sees the value from
            // before the dialog.
            var oldHourlyWagesLineHoursAmount = hourlyWagesLine.Hours;
            
            // The business object is swapped in the template's Lines and then injected into the
            // existing UI line, so the grid row stays the same while its data changes.
            _employeePaymentTemplate.Lines.Remove(hourlyWagesLine.BusinessObject);
            _employeePaymentTemplate.Lines.Add(detachedHourlyWagesLine);

            hourlyWagesLine.InjectBusinessObject(detachedHourlyWagesLine);

            // A recalculation runs only when the dialog changed the hours. For example, 7.6 hours
            // edited to 15.2 recalculates; a change only to tracking details does not.
            if (detachedHourlyWagesLine.Hours != oldHourlyWagesLineHoursAmount)
            {
                Context.RecalculateHours(_payRun, _referenceData, _employeePaymentTemplate, detachedHourlyWagesLine);
                RaiseHasPerformedRecalculation();
                // Cleared after the explicit recalculation. This is the same flag the Hours
                // handler checks before it recalculates a line.
                hourlyWagesLine.PerformHoursRecalculation = false;
            }
        }

        #region Job Allocation

        public IEnumerable<UIJobSelection> LaunchJobAllocations(UIEmployeePaymentTemplateFinancialLine financialLine)
        {
            // The allocation dialog edits a clone, so cancelling leaves the line's allocations as
            // they were.
            var detachedLine = ProjectionCloneUtility.Clone(financialLine.BusinessObject);

            var uiModelArgs
                = new EntityInfo(
                    typeof(IEmployeePaymentTemplateFinancialLine),
                    null,
                    EditMode.Edit,
                    detachedLine);

            // The result is null when the dialog returns nothing or something other than job
            // selections; in that case the line is left unchanged.
            var returnValue

                = Context.Presenter.ShowUIViewDialog(UIViewType.PayrollJobAllocationForm, uiModelArgs)
                    as IEnumerable<UIJobSelection>;

            if (returnValue != null)
            {
                // A non-null result replaces the line's allocations, even if it is empty, and
                // raises a JobSelection change.
                UpdateJobAllocationList(returnValue, financialLine);
                InvokePropertyChanged(this, "JobSelection");
            }

            // Callers always get a sequence. HandleUserInputJob uses Any() on it to tell whether
            // the user picked jobs.
            return returnValue ?? Enumerable.Empty<UIJobSelection>();
        }

        #endregion

        public void LaunchBankingDetails()
        {
            // Opens the banking details dialog on the current business object, in the same mode as
            // this controller.
            var uiModelArgs = new EntityInfo(typeof(IEmployeePaymentTemplate), null, EntInfo.Mode, DataRecord.BusinessObject);
            Context.Presenter.ShowUIViewDialog(UIViewType.PayEmployeeTemplateProperties, uiModelArgs);
        }

        public void LaunchFindTransaction()
        {
            // Without an account there is nothing to filter on, so no view opens.
            if (DataRecord.Account == null)
            {
                return;
            }

            var accountId = DataRecord.Account.Id;

            var filter = new FindTransactionsSearchFilter
                         {
                             AccountID = accountId
                         };

            // Opens find transactions as a non-modal view, filtered to this template's account.
            var uiModelArgs = new EntityInfo(null, null, filter, FindTransactionsType.LedgerAccess);
            Context.Presenter.ShowUIView(UIViewType.FindTransactions, uiModelArgs);
        }

        public void LaunchJournal()
        {
            // Opens the general journal view with the payroll journal selection.
            var uiModelArgs = new EntityInfo(null, null, JournalTransactions.Payroll);
            this.Presenter.ShowUIView(UIViewType.GeneralJournalTransactions, uiModelArgs);
        }

        public void DisplayLeaveBalanceWarning(
            UIEmployeePaymentTemplateFinancialLine line,
            Action<bool, IEnumerable<IRichText>> displayWarningMessage)
        {
            // A null line, or one without a warning icon, makes the callback hide the warning,
            // with an empty message.
            if (line == null || !line.DisplayWarningIcon)
            {
                displayWarningMessage(false, Enumerable.Empty<IRichText>());
                return;
            }

            // Otherwise the callback shows the message that ApplyLeaveBalanceCellColor stored on
            // the line.
            displayWarningMessage(true, line.WarningRichTextMessage);
        }

        /// <summary>
        /// Sets the Unbalancec cell background color
        /// </summary>
        public void FillBorder(
            Action<Color> fillRectangle)
        {
            // Hands a fixed RGB colour to the caller's delegate; the caller does the drawing.
            fillRectangle(
                Color.FromArgb(246, 151, 15));
        }

        /// <summary>
        /// Sets the Unbalancec cell shade color
        /// </summary>
        public void FillUnbalanceCellColor(
            Action<Color> fillColor)
        {
            // Hands a second fixed RGB colour to the caller's delegate for shading the cell.
            fillColor(
                Color.FromArgb(252, 223, 86));
        }

        /// <summary>
        /// Applies leave balance cell color based upon unused leave calculation
        /// </summary>
        internal void ApplyLeaveBalanceCellColor(
            UIEmployeePaymentTemplateFinancialAndHourlyLine itemHourlyWagesLine,
            Action<Color> applyForeGroundColor,
            Func<UnusedLeaveCalc, IEnumerable<IRichText>> constructUnusedLeaveMessage)
        {
            // Sets or clears the leave warning on this line, and on lines linked to it, from an
            // unused leave calculation. A null line does nothing.
            if (itemHourlyWagesLine == null)
            {
                return;
            }

            // Lines that are not hourly wages lines give null here and skip the calculation, but
            // the payroll details lookup below still runs for them.
            var hourlyWagesLine = itemHourlyWagesLine.BusinessObject as IEmployeePaymentTemplateHourlyWagesLine;
            var payrollCategoryId = itemHourlyWagesLine.BusinessObject.GetPayrollCategoryIdFromEmployeePaymentTemplateLine();

            // This is the Id of the employee's payroll details record, not the employee id. First
            // throws if the reference data has no details for the employee.
            var employeeId = _referenceData.EmployeePayrollDetails
                                .Values.First(a => a.EmployeeId == DataRecord.Employee.Id).Id;

            if (hourlyWagesLine != null && payrollCategoryId.HasValue)
            {
                // The calculation runs when the line has an entitlement category, or when its
                // hourly wages category id is anything other than 7.
                var isHourlyWageCategory = (hourlyWagesLine.EntitlementPayrollCategoryId.HasValue
                                                || hourlyWagesLine.HourlyWagesPayrollCategoryId != 7);

                if (isHourlyWageCategory)
                {
                    // Unused leave is worked out from the line's current hours against the
                    // template as it is now, at the pay run's payment date.
                    var unusedLeave = new UnusedLeave(payrollCategoryId.Value, employeeId);
                    var unusedLeaveCalc = new UnusedLeaveCalc(unusedLeave, _referenceData);

                    unusedLeaveCalc
                        .CalculateUnusedLeave_ForFinancialAndHourlyLineAndWasNotUnderPayrollTaxCategory(
                        _employeePaymentTemplate, itemHourlyWagesLine.Hours, this._payRun.PaymentDate);

                    // The icon follows the overuse result. The branches below may widen it to
                    // linked lines or clear it again.
                    itemHourlyWagesLine.DisplayWarningIcon = unusedLeaveCalc.IsLeaveOverused;

                    //display warning if either message displays due to either facets
                    // - when leave balance is exhausted
                    // - or leave balance precedes leave in advance
                    if (unusedLeaveCalc.IsLeaveOverused)
                    {
                        // A line with zero hours shows no message here and falls through to the
                        // clearing code below.
                        if (itemHourlyWagesLine.Hours != 0)
                        {
                            //cater for linked payroll categories
                            if (unusedLeaveCalc.LinkedAccountList != null && (unusedLeaveCalc.LinkedAccountList.Count > 1))
                            {
                                foreach (var leaveLine in unusedLeaveCalc.LinkedAccountList
                                          .Select(line => DataRecord.PaymentTemplateLines.Single(a => a.BusinessObject.GetPayrollCategoryIdFromEmployeePaymentTemplateLine() == line)))
                                {
                                    leaveLine.DisplayWarningIcon = unusedLeaveCalc.IsLeaveOverused;
                                    leaveLine.WarningRichTextMessage = constructUnusedLeaveMessage(unusedLeaveCalc);
                                }
                            }
                            else
                            {
                                itemHourlyWagesLine.WarningRichTextMessage = constructUnusedLeaveMessage(unusedLeaveCalc);
                            }

                            // Overused leave with non-zero hours ends with a black foreground; no
                            // other path calls the colour delegate.
                            applyForeGroundColor(Color.Black);

                            return;
                        }
                    }

                    // With no linked list, the icon keeps the value set above.
                    if (unusedLeaveCalc.LinkedAccountList == null)
                    {
                        return;
                    }

                    //cater for linked payroll categories
                    if (unusedLeaveCalc.LinkedAccountList.Count > 1)
                    {
                        foreach (var line in unusedLeaveCalc.LinkedAccountList)
                        {
                            DataRecord.PaymentTemplateLines.Single(a => a.BusinessObject.GetPayrollCategoryIdFromEmployeePaymentTemplateLine() == line).DisplayWarningIcon = false;
                        }
                    }
                    else
                    {
                        itemHourlyWagesLine.DisplayWarningIcon = false;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the leave balance cell colour
        /// </summary>
        public void ApplyLeaveBalanceCellColor(
            UIEmployeePaymentTemplateFinancialAndHourlyLine itemHourlyWagesLine,
            Action<Color> applyForeGroundColor)
        {
            // Uses the class's own ConstructUnusedLeaveMessage as the message builder.
            ApplyLeaveBalanceCellColor(itemHourlyWagesLine, applyForeGroundColor,
                ConstructUnusedLeaveMessage);
        }

        #region Payroll Category

        public void LaunchPayrollCategory()
        {
            // First throws if the reference data has no payroll details for the employee. The
            // dialog gets that record's Id.
            var employee = _referenceData.EmployeePayrollDetails.Values.First(a => a.EmployeeId == DataRecord.Employee.Id);
            var uiModelArgs =
                new EntityInfo(
                    null,
                    null,
                    employee.Id,
                    DataRecord.Employee.CardName,
                    _employeePaymentTemplate.GetEmployeePaymentTemplateCategoryIds(),
                    this._referenceData);

            var returnValue
                = Presenter.ShowUIViewDialog(
                    UIViewType.EmployeeSelectPayCategories,
                    uiModelArgs)
                    as IEnumerable<UILinkedCategory>;

            // A null result, such as from a cancelled dialog, adds nothing.
            if (returnValue != null)
            {
                UpdatePaymentTemplate(returnValue);
            }
        }

        #endregion

        public UIEmployeePaymentTemplateLineBaseList PaymentTemplateLines
        {
            // Bound by the view; UpdatePaymentTemplate raises a change for this name after lines
            // are added.
            get { return DataRecord.PaymentTemplateLines; }
        }

        /// <summary>
        /// Adds one business line per chosen category. The UI line list is reset only after all of
        /// them are added, and then the view is told that the list changed.
        /// </summary>
        private void UpdatePaymentTemplate(IEnumerable<UILinkedCategory> categories)
        {
            foreach (var category in categories)
            {
                CreateNewLine(category);
            }

            DataRecord.ResetPaymentTemplateLines();

            InvokePropertyChanged(this, ObjectDescriber.GetName(() => PaymentTemplateLines));
        }

        private void CreateNewLine(UILinkedCategory category)
        {
            // Builds a business line of the matching type, sets its category id and account, and
            // adds it to the template. Category types without a case here add nothing.
            var categoryType = category.CategoryType;

            switch (categoryType)
            {
                case PayrollCategoryType.Financial:
                    // Financial categories give a plain line for OTE wage types and an hourly
                    // wages line for OTH. Other wage types add nothing. These two are not
                    // calculated here.
                    if (category.WageType == WagePayrollCategoryType.OTE)
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateLine>.NewInstance();
                        line.PayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        else
                        {
                            // With no account on the category, the employee's wages expense
                            // account is used. First throws if the employee has no payroll
                            // details.
                            var employee = _referenceData.EmployeePayrollDetails.Values.First(
                                c => c.EmployeeId == _employeePaymentTemplate.EmployeeId);
                            line.AccountId = employee.WagesExpenseAccountId;
                        }

                        _employeePaymentTemplate.Lines.Add(line);
                    }
                    else if (category.WageType == WagePayrollCategoryType.OTH)
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateHourlyWagesLine>.NewInstance();
                        line.HourlyWagesPayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        else
                        {
                            var employee = _referenceData.EmployeePayrollDetails.Values.First(
                                c => c.EmployeeId == _employeePaymentTemplate.EmployeeId);
                            line.AccountId = employee.WagesExpenseAccountId;

                        }

                        // Looks up the entitlements this employee has that are linked to the new
                        // hourly category.
                        var linkedEntitlementCategories = _referenceData
                            .GetEntitlementsForEmployeeWithLinkedPayrollCategory(
                                DataRecord.Employee.Id, line.HourlyWagesPayrollCategoryId).ToList();
                        // The line is linked only when exactly one entitlement matches. With none
                        // or several it stays unlinked, and
                        // ValidateHourlyWagesLinesForEntitlements reports it later if it has hours
                        // and several candidates.
                        if (linkedEntitlementCategories.Count() == 1)
                        {
                            line.EntitlementPayrollCategoryId = linkedEntitlementCategories.SingleOrDefault();
                        }

                        _employeePaymentTemplate.Lines.Add(line);
                    }
                    break;
                case PayrollCategoryType.Deduction:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateDeductionLine>.NewInstance();
                        line.DeductionPayrollCategoryId = category.CategoryId;
                        // Unlike financial lines, this and the lines below keep no account when
                        // the category has none.
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        // The line is added before its amount is calculated, so the calculation
                        // works on it as part of the template.
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
                case PayrollCategoryType.Entitlements:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateEntitlementLine>.NewInstance();
                        line.EntitlementPayrollCategoryId = category.CategoryId;
                        _employeePaymentTemplate.Lines.Add(line);
                        // Hours for the new entitlement line are calculated against the template.
                        Context.CalculateHours(_payRun, _referenceData, _employeePaymentTemplate, line);

                        // Finds the hourly wages categories whose parent in the linked category
                        // map is this entitlement.
                        var linekdPayrollCategories =
                            _referenceData.LinkedPayrollCategoryMap.Where(
                                a => a.Value.ParentPayrollCategoryId == line.EntitlementPayrollCategoryId)
                                .Select(a => a.Value.LinkedHourlyWagesPayrollCategoryId)
                                .ToList();
                        foreach (var payrollCategoryId in linekdPayrollCategories)
                        {
                            var hourlyWagesLine =
                                _employeePaymentTemplate.Lines.OfType<IEmployeePaymentTemplateHourlyWagesLine>()
                                                            .SingleOrDefault(a => a.HourlyWagesPayrollCategoryId == payrollCategoryId);

                            // Only hourly lines already in the template are considered. For each
                            // one, the linked category set on the UI model is rebuilt.
                            if (hourlyWagesLine != null)
                            {
                                DataRecord.ResetLinkedPayrollCategoriesToEntitlementLines();
                                var hasEntitlements = _referenceData.GetEntitlementsForEmployeeWithLinkedPayrollCategory(DataRecord.Employee.Id, payrollCategoryId)
                                                .ToList().Any();
                                // The hourly line is tied to the new entitlement only when the
                                // employee has no entitlements linked to that hourly category.
                                if (!hasEntitlements)
                                {
                                    hourlyWagesLine.EntitlementPayrollCategoryId = category.CategoryId;
                                }
                            }
                        }

                        break;
                    }
                case PayrollCategoryType.Expense:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateExpenseLine>.NewInstance();
                        line.ExpensePayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        // Expense lines can carry both an account and an expense account; each is
                        // set only when the category has it.
                        if (category.ExpenseAccountId.HasValue)
                            line.ExpenseAccountId = category.ExpenseAccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
                case PayrollCategoryType.Tax:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateTaxLine>.NewInstance();
                        line.TaxPayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
                case PayrollCategoryType.SuperannuationDeductionBeforeTax:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine>.NewInstance();
                        line.SuperannuationDeductionBeforeTaxPayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
                case PayrollCategoryType.SuperannuationDeductionAfterTax:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine>.NewInstance();
                        line.SuperannuationDeductionAfterTaxPayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
                case PayrollCategoryType.SuperannuationExpense:
                    {
                        var line = ARLiveDynamicType<IEmployeePaymentTemplateSuperannuationExpenseLine>.NewInstance();
                        line.SuperannuationExpensePayrollCategoryId = category.CategoryId;
                        if (category.AccountId.HasValue)
                            line.AccountId = category.AccountId.Value;
                        // Superannuation expense lines also set each account only when present.
                        if (category.ExpenseAccountId.HasValue)
                            line.ExpenseAccountId = category.ExpenseAccountId.Value;
                        _employeePaymentTemplate.Lines.Add(line);
                        Context.CalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        break;
                    }
            }
        }

        #region Header

        ///<summary>
        /// Payment date
        /// </summary>
        public string PaymentDateString
        {
            get
            {
                // Formatted with the current culture's short date pattern; the same text goes into
                // the default EFT statement text.
                return _payRun.PaymentDate.ToShortDateString();
            }
        }

        ///<summary>
        /// Pay period end
        /// </summary>
        public string PayPeriodEndString
        {
            get
            {
                // Uses the current culture's short date pattern.
                return _payRun.PayPeriodEnd.ToShortDateString();
            }
        }

        ///<summary>
        /// Pay period start
        /// </summary>
        public string PayPeriodStartString
        {
            get
            {
                // Uses the current culture's short date pattern.
                return _payRun.PayPeriodStart.ToShortDateString();
            }
        }

        ///<summary>
        /// Number of pay periods
        /// </summary>
        public decimal NumberOfPayPeriods
        {
            get
            {
                // Standard periods plus leave-in-advance periods; for example 1 standard and 2 in
                // advance gives 3.
                return _payRun.StandardPayPeriod + _payRun.LeaveInAdvancePeriod;
            }
        }

        /// <summary>
        /// Populates the list of locally available paymenth methods with localisation
        /// </summary>
        public List<KeyValuePair<PaymentMethodEmployee, string>> PaymentMethodList
        {
            get
            {
                // Built once with three methods in a fixed order: cheque, no payment, electronic
                // transfer. The localised text is taken from ProductProfile at first read and
                // kept.
                return _paymentMethodList
                        ?? (_paymentMethodList =
                            new List<KeyValuePair<PaymentMethodEmployee, string>>
                                    {
                                        new KeyValuePair<PaymentMethodEmployee, string>(
                                        PaymentMethodEmployee.PaymentCheque,
                                        PaymentMethodEmployee.PaymentCheque.GetLocalisedText(ProductProfile)),

                                        new KeyValuePair<PaymentMethodEmployee, string>(
                                        PaymentMethodEmployee.NoPayment,
                                        PaymentMethodEmployee.NoPayment.GetLocalisedText(ProductProfile)),

                                        new KeyValuePair<PaymentMethodEmployee, string>(
                                        PaymentMethodEmployee.PayViaElectronicBankTransfer,
                                        PaymentMethodEmployee.PayViaElectronicBankTransfer.GetLocalisedText(ProductProfile))
                                    });
            }
        }

        /// <summary>
        /// Lazily populates the list of document actions with their localised text
        /// </summary>
        public List<KeyValuePair<UIDocumentAction, string>> PaySlipDeliveryStatusList
        {
            get
            {
                // Covers every UIDocumentAction value in Enum.GetValues order, which is sorted by
                // underlying value, and is localised once.
                return _paySlipDeliveryStatusList
                   ?? (_paySlipDeliveryStatusList = Enum.GetValues(typeof(UIDocumentAction))
                                             .Cast<UIDocumentAction>()
                                             .Select(aDeliveryType => new KeyValuePair<UIDocumentAction, string>(aDeliveryType, aDeliveryType.GetLocalisedText(ProductProfile)))
                                             .ToList()
                   );
            }
        }

        public bool UseCategoryTracking
        {
            // False when no company preferences are loaded.
            get { return CompanyPreferences != null && CompanyPreferences.TrackCategories; }
        }

        public List<KeyValuePair<AddressNames, string>> AddressNamesList
        {
            get
            {
                // Built once from every AddressNames value, localised with ProductProfile.
                if (_addressNamesList == null)
                {
                    _addressNamesList = new List<KeyValuePair<AddressNames, string>>();

                    foreach (AddressNames value in Enum.GetValues(typeof(AddressNames)))
                    {
                        _addressNamesList.Add(
                            new KeyValuePair<AddressNames, string>(
                            value, value.GetLocalisedText(ProductProfile)));
                    }

                    // don't want to display "Select Address ..."
                    _addressNamesList.Remove(new KeyValuePair<AddressNames, string>(AddressNames.Select, AddressNames.Select.GetLocalisedText(ProductProfile)));
                }
                return _addressNamesList;
            }
        }

        public void SetPayAddress(int index)
        {
            // The address is cleared first, so a missing employee or an unknown index leaves it
            // null rather than keeping the old one.
            DataRecord.Address = null;

            if (DataRecord.Employee == null)
            {
                return;
            }

            // Matches on AddressIndex, not list position; index 2 picks the address whose
            // AddressIndex is 2.
            var address =
                DataRecord.Employee.CardAddress.Addresses.FirstOrDefault(a => a.AddressIndex == index);

            if (address == null)
            {
                return;
            }

            DataRecord.Address = address.FullAddress();
        }

        /// <summary>
        /// Returns false after showing a warning and opening leave tracking for the first problem
        /// line. Returns true when no hourly line needs an entitlement choice.
        /// </summary>
        public bool ValidateEntitlementsOnHourlyWagesLines()
        {
            var employeePaymentTemplate = DataRecord;
            var errorTemplates = ValidateHourlyWagesLinesForEntitlements(employeePaymentTemplate.Id);

            if (errorTemplates != null)
            {
                // The message is filled from the problem's last name, first name and hourly
                // category description.
                var message = string.Format(Languages.SelectEditEmployeesPay_IncompleteTemplatesError, errorTemplates.LastName, errorTemplates.FirstName, errorTemplates.HourlyCategoryDescription);
                this._messageBoxAlert.Show(MessageBoxAlertType.Warning, message, MessageBoxAlertButtons.OK);

                // Single throws unless exactly one hourly line in the template has the reported
                // category.
                LaunchLeaveTrackingInfo(
                    employeePaymentTemplate
                    .PaymentTemplateLines
                    .OfType<UIEmployeePaymentTemplateHourlyWagesLine>()
                    .Single(l => l.HourlyWagesPayrollCategoryId == errorTemplates.HourlyWagesPayrollCategoryId));

                return false;
            }

            return true;
        }

        public bool IsLinkedToEntitlement(int hourlyWagesPayrollCategoryId)
        {
            // True when the hourly category is in the UI model's set of categories linked to
            // entitlement lines.
            return DataRecord.LinkedPayrollCategoriesToEntitlementLines.Contains(hourlyWagesPayrollCategoryId);
        }

        /// <summary>
        /// Keeps the allocation list and statement text in line with the payment method. It runs on
        /// load and whenever PaymentMethod changes.
        /// </summary>
        private void SetStatementTextDefault()
        {
            if (DataRecord.PaymentMethod == PaymentMethodEmployee.PayViaElectronicBankTransfer)
            {
                // Electronic transfer needs at least one allocation; one is added through
                // AddEmployeePaymentTemplateAllocation when the list is empty.
                if (DataRecord.BusinessObject.EmployeePaymentTemplateAllocations.IsEmpty())
                {
                    DataRecord.BusinessObject.EmployeePaymentTemplateAllocations.AddEmployeePaymentTemplateAllocation(1);
                }

                // Existing text is kept. Only blank text gets the default that includes the
                // payment date.
                if (string.IsNullOrWhiteSpace(DataRecord.StatementText))
                {
                    //Set the default StatementText
                    DataRecord.StatementText = string.Format(
                            Languages.PayEmployee_StatementDateText,
                            this.PaymentDateString);
                }
            }
            else
            {
                // Any other method drops all allocations and the statement text.
                if (!DataRecord.BusinessObject.EmployeePaymentTemplateAllocations.IsEmpty())
                {
                    DataRecord.BusinessObject.EmployeePaymentTemplateAllocations.Clear();
                }

                DataRecord.StatementText = null;
            }
        }

        /// <summary>
        /// Validation for an hourly wages line that is not linked to an entitlement
        /// </summary>
        internal ProblemTemplateInfoHourly ValidateHourlyWagesLinesForEntitlements(int templateId)
        {
            // Returns the first hourly line with non-zero hours, no entitlement and more than one
            // candidate entitlement, or null. For example, 8 hours with two candidates is
            // reported; one candidate, or zero hours, is not.
            ProblemTemplateInfoHourly result = null;
            var invalidEmpTemplateLines =
                DataRecord.PaymentTemplateLines
                .OfType<UIEmployeePaymentTemplateHourlyWagesLine>()
                .Where(l => !l.EntitlementPayrollCategoryId.HasValue && l.Hours != 0)
                .ToList();

            foreach (var line in invalidEmpTemplateLines)
            {
                var entitlements = _referenceData
                             .GetEntitlementsForEmployeeWithLinkedPayrollCategory(DataRecord.Employee.Id, line.HourlyWagesPayrollCategoryId)
                             .ToList();

                if (entitlements.Count() > 1)
                {
                    var cardLookup = DataRecord.Employee;
                    result = new ProblemTemplateInfoHourly(
                        cardLookup.Name2, 
                        cardLookup.Name, 
                        line.HourlyWagesPayrollCategoryId, 
                        line.Description, 
                        templateId);

                    break;
                }
            }

            return result;
        }

        #endregion

        #region Job Selection

        /// <summary>
        /// Runs after a recalculation. The edited line is offered first, and a No there stops all
        /// further prompts.
        /// </summary>
        private void ProcessJobAllocationOnAmountChanged(UIEmployeePaymentTemplateFinancialLine line, Dictionary<UIEmployeePaymentTemplateFinancialLine, decimal> originalAmounts)
        {
            var dialogResult = CallJobAllocationsIfRequired(line);

            if (dialogResult != DialogResult.No)
            {
                // Picks other financial lines whose job allocations summed to their amount before
                // the recalculation, whose amount then changed away from that sum, and whose
                // allocations did not change. For example, 100 allocated 60/40 that becomes 120 is
                // picked.
                var problematicAmounts
                    = DataRecord.PaymentTemplateLines.OfType<UIEmployeePaymentTemplateFinancialLine>()
                    .Where(t => t != line)
                    .Where(t => t.JobAllocationList.Any() && originalAmounts[t] == t.JobAllocationList.Sum(ja => ja.Amount.Value)).Select(t => new { Line = t, OriginalAmount = originalAmounts[t], OriginalJobAllocation = (decimal)t.JobAllocationList.Sum(ja => ja.Amount.Value) })
                    .Where(t => t.Line.Amount != t.OriginalAmount && t.Line.Amount != t.Line.JobAllocationList.Sum(ja => ja.Amount.Value) && t.OriginalJobAllocation == t.Line.JobAllocationList.Sum(ja => ja.Amount.Value))
                    .ToArray();

                foreach (var item in problematicAmounts)
                {
                    // Each picked line gets its own prompt, and the first No ends the loop.
                    if (CallJobAllocationsIfRequired(item.Line) == DialogResult.No)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prompts only when a row has more than one allocation, and opens the allocation dialog on
        /// Yes. It returns the user's answer, or None when no prompt was shown; callers treat None
        /// as not No and go on.
        /// </summary>
        private DialogResult CallJobAllocationsIfRequired(UIEmployeePaymentTemplateFinancialLine row)
        {
            if (row != null && row.JobAllocationList.Count() > 1)
            {
                var response
                    = _messageBoxAlert.Show(
                        MessageBoxAlertType.Question,
                        string.Format(Languages.EmployeePaymentTemplate_JobAllocationsWarning),
                        MessageBoxAlertButtons.YesNo);

                if (response == DialogResult.Yes)
                {
                    LaunchJobAllocations(row);
                }

                return response;
            }

            return DialogResult.None;
        }

        private UIJobSelection GetNewJobAllocation(string jobCode, decimal allocationAmount)
        {
            IEnumerable<IJobLookup> jobs;

            // A failure to get the job lookup is raised as an unexpected UI error, not returned as
            // null.
            if (!this.Context.TryGetLookupDataWithRefresh(out jobs))
            {
                throw new HuxleyUIException(UIExceptionCode.UnExpectedError);
            }

            var selectJob = jobs.FirstOrDefault(c => c.Identifier == jobCode);

            // Unknown codes and header jobs give null; HandleUserInputJob then falls back to the
            // allocation dialog.
            if (selectJob == null || selectJob.IsHeader)
            {
                return null;
            }

            var uiJob = this.ConstructUIModel<IJobLookup, UIJobSelection>(selectJob);

            uiJob.SetContext(Context);

            // The whole row amount goes to the single job allocation.
            uiJob.Amount = allocationAmount;
            return uiJob;
        }

        public void UpdateJobAllocationList(IEnumerable<UIJobSelection> jobs, UIEmployeePaymentTemplateFinancialLine selectedLine)
        {
            // Existing allocations are replaced, not merged.
            selectedLine.ClearJobAllocationList();

            foreach (var job in jobs)
            {
                var amount = job.Amount;

                // negative for certain lines
                if (
                    selectedLine is UIEmployeePaymentTemplateDeductionLine
                    || selectedLine is UIEmployeePaymentTemplateTaxLine
                    || selectedLine is UIEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine
                    || selectedLine is UIEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine
                )
                {
                    amount = -amount;
                }

                var jobAllocation = ARLiveDynamicType<IEmployeePaymentTemplateFinancialLineJobAllocation>.NewInstance();
                ((dynamic)jobAllocation).JobId = job.JobNumber;
                jobAllocation.Amount = amount;
                selectedLine.JobAllocationList.Add(jobAllocation);
            }

            // Notifies the view under the JobAllocationList name once all allocations are added.
            InvokePropertyChanged(this, "JobAllocationList");
        }

        public bool HandleUserInputJob(UIEmployeePaymentTemplateFinancialLine selectedRow, string jobIdentifier)
        {
            // Returns true when the input is accepted. A null row, or the same job as before,
            // changes nothing.
            if (selectedRow == null || selectedRow.Job == jobIdentifier)
            {
                return true;
            }

            // An empty identifier clears the allocations.
            if (string.IsNullOrEmpty(jobIdentifier))      // clear out if empty string passed
            {
                selectedRow.ClearJobAllocationList();
                return true;
            }

            var uiJob = GetNewJobAllocation(jobIdentifier, selectedRow.Amount);

            // A known non-header job becomes the row's only allocation.
            if (uiJob != null)
            {
                UpdateJobAllocationList(new[] { uiJob }, selectedRow);
                return true;
            }

            // Otherwise allocations are cleared and the dialog opens. The result is true only if
            // the user chose at least one job.
            selectedRow.ClearJobAllocationList();
            return LaunchJobAllocations(selectedRow).Any();
        }

        public bool ShowEditorForJobAllocationAndAmount(UIEmployeePaymentTemplateLineBase line)
        {
            // Amount and job editors are hidden for entitlement lines and for generated expense
            // and superannuation expense lines.
            return !(
                line is UIEmployeePaymentTemplateEntitlementLine
                || line is UIEmployeePaymentTemplateSuperannuationExpenseLineGenerated
                || line is UIEmployeePaymentTemplateExpenseLineGenerated
                );
        }

        public bool ShowEditorForHours(UIEmployeePaymentTemplateLineBase row)
        {
            // Only hourly wages and entitlement lines show an hours editor.
            return row is UIEmployeePaymentTemplateHourlyWagesLine
                || row is UIEmployeePaymentTemplateEntitlementLine;
        }

        #endregion

        #region Property Changed Handler

        /// <summary>
        /// Raised after each recalculation this controller starts, but only when there are
        /// subscribers.
        /// </summary>
        public event EventHandler HasPerformedRecalculation;

        /// <summary>
        /// Recalculates only the changed line, and only when _updateUi is true and the line's own
        /// flag asks for it, so changes raised by a recalculation do not start another. Every
        /// change then marks the controller dirty.
        /// </summary>
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Hours" && _updateUi)
            {
                _updateUi = false;

                var financialLineBase = e.ChangedObject as UIEmployeePaymentTemplateFinancialLine;
                if (financialLineBase != null && (bool)financialLineBase.PerformHoursRecalculation)
                {
                    var line = financialLineBase.BusinessObject;
                    if (line != null)
                    {
                        // Amounts are captured before the recalculation so
                        // ProcessJobAllocationOnAmountChanged can tell which lines it moved.
                        var originalAmounts = DataRecord.PaymentTemplateLines.OfType<UIEmployeePaymentTemplateFinancialLine>().ToDictionary(t => t, t => t.Amount);
                        Context.RecalculateHours(_payRun, _referenceData, _employeePaymentTemplate, line);
                        RaiseHasPerformedRecalculation();

                        ProcessJobAllocationOnAmountChanged(financialLineBase, originalAmounts);
                    }

                    // The line's flag is cleared once handled, even when its business object was
                    // null.
                    financialLineBase.PerformHoursRecalculation = false;
                }

                // Re-enabled only after the recalculation and any job prompts have finished.
                _updateUi = true;
            }

            if (e.PropertyName == "Amount" && _updateUi)
            {
                _updateUi = false;

                var financialLineBase = e.ChangedObject as UIEmployeePaymentTemplateFinancialLine;
                if (financialLineBase != null && (bool)financialLineBase.PerformAmountRecalculation)
                {
                    var line = financialLineBase.BusinessObject;
                    if (line != null)
                    {
                        // Same snapshot as for hours, taken before the amount recalculation.
                        var originalAmounts = DataRecord.PaymentTemplateLines.OfType<UIEmployeePaymentTemplateFinancialLine>().ToDictionary(t => t, t => t.Amount);
                        Context.RecalculateAmount(_payRun, _referenceData, _employeePaymentTemplate, line);
                        RaiseHasPerformedRecalculation();

                        ProcessJobAllocationOnAmountChanged(financialLineBase, originalAmounts);
                    }

                    financialLineBase.PerformAmountRecalculation = false;
                }

                _updateUi = true;
            }

            // A payment method change resets the allocation and statement text through
            // SetStatementTextDefault.
            if (e.PropertyName == "PaymentMethod")
            {
                this.SetStatementTextDefault();
            }

            // Set for every property change, including those from recalculation;
            // SaveWarningsHandler reads it.
            DirtyProperties = true;

            // show new net amount after on hours or amount change
            base.OnUIModelPropertyChanged(e);
        }

        private void RaiseHasPerformedRecalculation()
        {
            // Both the event and the NetAmount notification happen only when there is at least one
            // subscriber.
            if (HasPerformedRecalculation != null)
            {
                HasPerformedRecalculation(this, EventArgs.Empty);
                InvokePropertyChanged(this, "NetAmount");
            }
        }
        #endregion

        /// <summary>
        /// Starts false and becomes true on the first UI model property change.
        /// </summary>
        public bool DirtyProperties { get; internal set; }

        public new IPayEmployeeTemplateContext Context
        {
            get
            {
                // Throws InvalidCastException if the base context is not an
                // IPayEmployeeTemplateContext.
                return (IPayEmployeeTemplateContext)base.Context;
            }
        }
     
        public bool ShouldToggleEtpVisibility()
        {
            // Returns false without STP registration. Otherwise it checks the first or phase 2 STP
            // category according to the company's file format.
            if (!Context.IsStpRegistered)
            {
                return false;
            }

            if (!GetIsStpPhase2File())
            {
                // True when any line in ETP categories A, B or D has a non-zero amount.
                return DataRecord.PaymentTemplateLines.Any(pt => (pt.StpCategory == STPCategory.LumpSumAETPOTE || pt.StpCategory == STPCategory.LumpSumBETPOTE || pt.StpCategory == STPCategory.LumpSumDETPOTE) && pt.Amount != 0);
            }

            return DataRecord.PaymentTemplateLines.Any(pt => (pt.Stp2Category == STPCategory.LumpSumAETPOTE || pt.Stp2Category == STPCategory.LumpSumBETPOTE || pt.Stp2Category == STPCategory.LumpSumDETPOTE) && pt.Amount != 0);
        }

        public bool CheckEtpAmountIsCorrect()
        {
            var isStpPhase2 = GetIsStpPhase2File();

            // Returns false when any D line is positive or any A or B line is negative. For
            // example, D at 100 fails, A at -50 fails, and zero passes in every case.
            return !DataRecord.PaymentTemplateLines.Any(line =>
                    {
                        var stpCategory = isStpPhase2
                            ? line.Stp2Category
                            : line.StpCategory;

                        if (stpCategory == STPCategory.LumpSumDETPOTE)
                        {
                            return line.Amount > 0;
                        }
                        else if (stpCategory == STPCategory.LumpSumAETPOTE || stpCategory == STPCategory.LumpSumBETPOTE)
                        {
                            return line.Amount < 0;
                        }

                        return false;
                    });
        }

        public DialogResult ShowNegativeEtpErrorDialog()
        {
            // Warning with the incorrect-ETP text and a custom first button label; the caller
            // reads the returned result.
            return _messageBoxAlert.Show(
                MessageBoxAlertType.Warning,
                Languages.PayEmployeeTemplate_IncorrectEtpAmount_Message,
                Languages.PayEmployeeTemplate_IncorrectEtpAmount_Title,
                MessageBoxAlertButtons.OKCancel,
                Languages.PayEmployeeTemplate_IncorrectEtpAmount_Button,
                string.Empty,
                Languages.BaseUIViewForm_ButtonTextOk);
        }

        private bool GetIsStpPhase2File()
        {
            // The company property is read once, and the answer is cached in _isStpPhase2File.
            if (!_isStpPhase2File.HasValue)
            {
                var prop = Context.CreateService<VALNEVIK.Huxley.API.Services.Core.ICompanyPropertyService>(false).GetProperty(KnownCompanyProperty.IsStpPhase2FileFormat) as ICompanyPropertyBool;
                // A missing or non-boolean property counts as false.
                _isStpPhase2File = prop?.Value ?? false;
            }

            return _isStpPhase2File.GetValueOrDefault();
        }

        public DialogResult ShowEtpDialog()
        {
            var titleMessage = Languages.ETP_Select_an_ETP_benefit_type;
            var mainMessage = Languages.ETP_You_need_to_Select_the_ETP_code;
            var customButtonMessage = Languages.ETP_Select_ETP_code;

            // The ampersand in the cancel label marks its access key in Windows Forms.
            return _messageBoxAlert.Show(
                MessageBoxAlertType.Warning, 
                mainMessage, 
                titleMessage, 
                MessageBoxAlertButtons.OKCancel,
                customButtonMessage, 
                null,
                "C&ancel");
        }
    }
}
