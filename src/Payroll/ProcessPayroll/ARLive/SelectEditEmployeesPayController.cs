/*
 * Drives the wizard page where the user picks which employees' pay templates go into a pay run,
 * edits them, previews reports and records the run. BuildEmployeePaymentTemplateSummaries wraps
 * each template in the pay-run container in a checkable summary row. The Checked flags on those
 * rows feed the selected count, the net total, the report input, the saved document and the
 * recorded run. Recording goes through the base save pipeline: per-template aggregate validation,
 * a confirmation prompt, single touch payroll checks, then execution of the run. Editing happens
 * on a cloned template in a separate pay-employee form, which is swapped back into the container
 * and its row through a refresh callback, while error and warning handlers turn validation codes
 * into prompts.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Forms;
	using VALNEVIK.ARLive.Dynamic;
	using VALNEVIK.Huxley.API;
	using VALNEVIK.Huxley.API.ApplicationServices.Container;
	using VALNEVIK.Huxley.API.Core.Validation;
	using VALNEVIK.Huxley.API.DTO;
	using VALNEVIK.Huxley.API.Entities.PayrollAU;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.API.Enums.Payroll;
	using VALNEVIK.Huxley.API.Extensions;
	using VALNEVIK.Huxley.API.Projections;
	using VALNEVIK.Huxley.ApplicationServices.Container;
	using VALNEVIK.Huxley.ApplicationServices.Container.API;
	using VALNEVIK.Huxley.ApplicationServices.Payroll;
	using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
	using VALNEVIK.Huxley.RF.API.Core.ViewModels;
	using VALNEVIK.Huxley.RF.API.Reports;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Authorisation;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories;
	using VALNEVIK.Huxley.UI.Framework.Exception;
	using VALNEVIK.Huxley.UI.Framework.ModelProperties;
	using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
	using VALNEVIK.Huxley.UI.Model.Context.ARLive;
	using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive;
	using VALNEVIK.Huxley.UI.Resources;
	using VALNEVIK.Huxley.UI.Utilities;
	using VALNEVIK.Huxley.Utilities;
	using VALNEVIK.Huxley.Utilities.Context;
	using VALNEVIK.Huxley.Utilities.General;
	using ValidationResult = VALNEVIK.Huxley.UI.Controllers.Base.ValidationResult;
	using ValidationCodes = VALNEVIK.Huxley.API.Payroll.ValidationCodes;

	/// <summary>
	/// Bound to a UIPayRun data record whose business object is always the container's current
	/// PayRun. Whenever the container is rebuilt, the record has to be pointed at the new PayRun
	/// again.
	/// </summary>
	public class SelectEditEmployeesPayController : BaseControllerBusinessObject<IPayRunValidationService, IPayRun, UIPayRun>, ISelectEditEmployeesPayController
	{
		/// <summary>
		/// Every prompt in the class goes through this alert, so a caller can inject its own; the
		/// parameterless constructor supplies a real MessageBoxAlert.
		/// </summary>
		private readonly IMessageBoxAlert _messageBoxAlert;
		/// <summary>
		/// PayRunTracker falls back to a fresh tracker whenever this is null.
		/// </summary>
		private PayRunTelemetryTracker _payRunTracker;
		/// <summary>
		/// Used only to read the phase 2 registration flag that preview reports receive.
		/// </summary>
		private StpCategoryUiHelper _stpCategoryUiHelper;
		/// <summary>
		/// Backing list for the summary rows. It may come from the constructor; otherwise it is
		/// created lazily as a BindingList, so bound grids see adds and clears.
		/// </summary>
		private IList<UIEmployeePaymentTemplateSummary> _employeePaymentTemplateSummaries;
		/// <summary>
		/// Set when the user cancels the retry after the data validation service fails, or when any
		/// other exception escapes validation. HandleDataValidation clears it before each run and
		/// reads it afterwards to decide whether to stop recording.
		/// </summary>
		private bool _isCanceledRetryDataValidation;

		/// <summary>
		/// Starts with a real message box, no authenticator and no preset template list; the
		/// authenticator is created on first use.
		/// </summary>
		public SelectEditEmployeesPayController()
			: this(new MessageBoxAlert(), null, null)
		{
		}

		/// <summary>
		/// idamAuthenticator may be null, in which case the IdamAuthenticator property builds one
		/// from the shared client and the context when it is first needed.
		/// </summary>
		public SelectEditEmployeesPayController(IMessageBoxAlert messageBoxAlert, IIdamAuthenticator idamAuthenticator, IList<UIEmployeePaymentTemplateSummary> templateList = null)
		{
			this._messageBoxAlert = messageBoxAlert;
			this._idamAuthenticator = idamAuthenticator;
			_employeePaymentTemplateSummaries = templateList;
			_stpCategoryUiHelper = new StpCategoryUiHelper();
		}

		/// <summary>
		/// Narrows the base context to the pay-run context; the cast throws if the controller was
		/// given another context type.
		/// </summary>
		public new IPayRunContext Context => (IPayRunContext)base.Context;

		/// <summary>
		/// Reads the PayRun from the container on every call instead of caching it, so the result
		/// reflects any rebuild of the container.
		/// </summary>
		public override IPayRun GetDataObject()
		{
			return Context.GetContainerObject().PayRun;
		}

		/// <summary>
		/// Created on first read, so callers always get a list even when the constructor received
		/// none.
		/// </summary>
		public IList<UIEmployeePaymentTemplateSummary> EmployeePaymentTemplateSummaries => _employeePaymentTemplateSummaries ??= new BindingList<UIEmployeePaymentTemplateSummary>();

		/// <summary>
		/// Recomputed on every read from the current Checked flags, so it always matches the ticks
		/// shown in the grid.
		/// </summary>
		public IList<UIEmployeePaymentTemplateSummary> CheckedEmployeePaymentTemplates => EmployeePaymentTemplateSummaries.Where(a => a.Checked).ToListWithCheck();

		/// <summary>
		/// The order of steps matters: the context rebuilds its templates first, then the loaded
		/// data record is re-pointed at the refreshed PayRun, because its IncludeStandardPay flag
		/// sets the default ticks below.
		/// </summary>
		public void BuildEmployeePaymentTemplateSummaries()
		{
			Context.RebuildEmployeePayrollTemplates();

			if (IsDataRecordLoaded)
				DataRecord.InjectBusinessObject(GetDataObject());

			// Cleared rather than replaced, so views bound to this collection keep the same
			// instance.
			EmployeePaymentTemplateSummaries.Clear();

			// Rows are staged here first and then added in card-name order.
			var list = new List<UIEmployeePaymentTemplateSummary>();

			var container = Context.GetContainerObject();

			foreach (var template in container.EmployeePaymentTemplates)
			{
				var employeePaymentTemplateSummary = new UIEmployeePaymentTemplateSummary(template);
				SetupUIModel(employeePaymentTemplateSummary);
				// When a saved pay run document exists, the user's earlier ticks are restored by
				// employee id. Otherwise every row is ticked when standard pay is included. In
				// both cases a row whose employee no longer exists is never ticked, and with
				// neither a document nor a loaded record, rows keep their default Checked value.
				if (container.SavedPayRunDocumentParameters != null)
				{
					var checkedIds = container.PayRunUIOnlyData.CheckedEmployeeIds;
					employeePaymentTemplateSummary.Checked = checkedIds.Contains(employeePaymentTemplateSummary.EmployeeId)
															 && employeePaymentTemplateSummary.IsEmployeeExist;

				}
				else if (IsDataRecordLoaded)
				{
					employeePaymentTemplateSummary.Checked = DataRecord.IncludeStandardPay
															 && employeePaymentTemplateSummary.IsEmployeeExist;
				}

				list.Add(employeePaymentTemplateSummary);
			}

			// OrderBy is a stable sort, so rows with equal card names keep the container's order.
			foreach (var e in list.OrderBy(e => e.CardName))
			{
				EmployeePaymentTemplateSummaries.Add(e);
			}


			// Raises both names so every property marked DependsOn them, such as the count, net
			// total, selection flag and date strings, is refreshed in the view.
			InvokePropertyChanged(this, "EmployeePaymentTemplateSummaries");
			InvokePropertyChanged(this, "DataRecord");

			// Informational prompt with one OK button; the action list opens a help page in the
			// default browser through Process.Start.
			if (container.NeedCheckSGAmountForUnderEighteenEmployee)
			{
				_messageBoxAlert.Show(MessageBoxAlertType.Information,
					Languages.SelectEditEmployeesPay_NeedCheckSGAmountForUnderEighteenEmployee_Message,
					Languages.SelectEditEmployeesPay_NeedCheckSGAmountForUnderEighteenEmployee_Title,
					MessageBoxAlertButtons.Ok,
					null,
					Languages.BaseUIViewForm_ButtonTextOk,
					null,
					null,
					new List<Action> { () => Process.Start("https://help.example/wiki/x/HBjYB") });
			}
		}

		/// <summary>
		/// Picks the text from the tick count: 0 gives the none-selected text, 1 gives the singular
		/// text, and 4 formats the multiple text with 4.
		/// </summary>
		[DependsOn("EmployeePaymentTemplateSummaries")]
		public string NumberOfEmployeeSelected
		{
			get
			{
				var templateSummariesTicked = EmployeePaymentTemplateSummaries.Count(a => a.Checked);
				switch (templateSummariesTicked)
				{
					case 0:
						return Languages.ProcessPayroll_Employee_NoneSelected;
					case 1:
						return Languages.ProcessPayroll_Employee_SelectedOne;
					default:
						return string.Format(Languages.ProcessPayroll_Employee_SelectedMulti, templateSummariesTicked);
				}
			}
		}

		/// <summary>
		/// Sums NetAmount over ticked rows only, so with nothing ticked the total is 0.
		/// </summary>
		[DependsOn("EmployeePaymentTemplateSummaries")]
		public decimal TotalNetPay
		{
			get
			{
				return (from element in EmployeePaymentTemplateSummaries where element.Checked select element.NetAmount).Sum();
			}

		}

		/// <summary>
		/// True when at least one row is ticked.
		/// </summary>
		[DependsOn("EmployeePaymentTemplateSummaries")]
		public bool HasEmployeesSelected
		{
			get
			{
				return EmployeePaymentTemplateSummaries != null && EmployeePaymentTemplateSummaries.Any(a => a.Checked);
			}

		}

		/// <summary>
		/// Latest single touch payroll data validation results. It is reset to an empty list before
		/// each request so a failed call leaves no stale errors, and the error detail view receives
		/// it.
		/// </summary>
		private IEnumerable<IPayrunValidationError> DataValidationResults { get; set; }

		/// <summary>
		/// Describes the pay run filter. A set employee id takes precedence over frequency, so an
		/// individual run reads as individual even when a frequency is also set. A frequency
		/// outside the listed ones yields an empty string.
		/// </summary>
		public string EmployeeInfo
		{
			get
			{
				string empTitle = string.Empty;
				IPayRunFilter filter = Context.GetContainerObject().PayRunParameters.Filter;

				if (filter.EmployeeId.HasValue)
				{
					empTitle = Languages.UIPayRun_SelectEmployeePay_Individual;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.Weekly)
				{
					empTitle = Languages.EmployeePaymentFrequency_Weekly;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.Semimonthly)
				{
					empTitle = Languages.EmployeePaymentFrequency_TwiceAMonth;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.Monthly)
				{
					empTitle = Languages.EmployeePaymentFrequency_Monthly;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.Fortnightly)
				{
					empTitle = Languages.EmployeePaymentFrequency_Fortnightly;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.Quarterly)
				{
					empTitle = Languages.EmployeePaymentFrequency_Quarterly;
				}
				else if (filter.PaymentFrequency == EmployeePaymentFrequency.OneOffPayment)
				{
					empTitle = Languages.EmployeePaymentFrequency_BonusOrCommission;
				}

				return empTitle;
			}
		}

		/// <summary>
		/// A null container, parameters object or revision date yields the literal text Invalid;
		/// otherwise the date uses the current culture's short format.
		/// </summary>
		public string TaxTableRevisionDateString
		{
			get
			{
				return Context.GetContainerObject()?.PayRunParameters?.TaxTableRevisionDate?.ToShortDateString() ?? "Invalid";
			}
		}

		/// <summary>
		/// These pass through the data record's formatted dates and refresh whenever DataRecord is
		/// announced as changed.
		/// </summary>
		[DependsOn("DataRecord")]
		public string PaymentDateString { get { return DataRecord.PaymentDateString; } }
		[DependsOn("DataRecord")]
		public string PayPeriodStartString { get { return DataRecord.PayPeriodStartString; } }
		[DependsOn("DataRecord")]
		public string PayPeriodEndString { get { return DataRecord.PayPeriodEndString; } }

		/// <summary>
		/// Each row releases its own resources before the list is emptied, and base cleanup runs
		/// last.
		/// </summary>
		protected override void Cleanup()
		{
			foreach (var item in EmployeePaymentTemplateSummaries)
			{
				item.Cleanup();
			}

			EmployeePaymentTemplateSummaries.Clear();

			base.Cleanup();
		}

		/// <summary>
		/// Called when ticks change; these two properties are refreshed only through this call or a
		/// DataRecord or list notice.
		/// </summary>
		public void EmployeeSelectionChanged()
		{
			InvokePropertyChanged(this, "NumberOfEmployeeSelected");
			InvokePropertyChanged(this, "TotalNetPay");
		}

		/// <summary>
		/// Preview of the verification report for the currently ticked employees.
		/// </summary>
		public void LaunchPreviewPayrollVerificationReport(IReportsFactory reportsFactory)
		{
			LaunchVerificationReport(ReportTypes.PayrollRunVerification, reportsFactory);
		}

		/// <summary>
		/// Same flow as the verification preview, for the activity report.
		/// </summary>
		public void LaunchPreviewPayrunActivityReport(IReportsFactory reportsFactory)
		{
			LaunchVerificationReport(ReportTypes.PayrunActivityReport, reportsFactory);
		}

		/// <summary>
		/// Loads three lookup caches, refreshing them if needed, and throws an application
		/// exception if any of them cannot be loaded, before any report data is built.
		/// </summary>
		internal void LaunchVerificationReport(ReportTypes reportType, IReportsFactory reportsFactory)
		{
			var container = Context.GetContainerObject();

			if (!Context.TryGetLookupDataWithRefresh(out IEnumerable<ICardLookup>cardLookupList))
				throw new HuxleyApplicationException("Cache cannot be loaded");
			if(!Context.TryGetLookupDataWithRefresh(out IEnumerable<IEmploymentClassificationLookup> employmentClassificationLookup))
				throw new HuxleyApplicationException("Cache cannot be loaded");
			if (!Context.TryGetLookupDataWithRefresh(out IEnumerable<IJobLookup> jobLookup))
				throw new HuxleyApplicationException("Cache cannot be loaded");

			// ToDictionary throws on a duplicate key, so each lookup must have unique Id values.
			var cardLookups = cardLookupList.ToDictionary(c => c.Id);
			var employmentClassificationLookups = employmentClassificationLookup.ToDictionary(c => c.Id);
			var jobsLookups = jobLookup.ToDictionary(c => c.Id);

			// Only ticked rows go to the report, so the preview matches what would be recorded.
			LaunchReport(
				reportType: reportType,
				reportsFactory: reportsFactory,
				employeePayrollDetailsByEmployeeId: container.ReferenceDataContainer.EmployeePayrollDetails.ToDictionaryAsEmployeeId(),
				payrollCategories: container.ReferenceDataContainer.PayrollCategories,
				employeePaymentTemplates: EmployeePaymentTemplateSummaries
														.Where(t => t.Checked)
														.Select(t => t.BusinessObject)
														.ToList(),
				payRun: container.PayRun,
				cardLookupList: cardLookups,
				employmentClassificationLookups: employmentClassificationLookups,
				jobsLookups: jobsLookups);
		}

		/// <summary>
		/// Refuses to preview while any pay-employee form is open, because edits in those forms
		/// reach the container only when they come back through the refresh callback.
		/// </summary>
		internal void LaunchReport
			(ReportTypes reportType,
			IReportsFactory reportsFactory,
			IDictionary<int, IEmployeePayrollDetailProjection> employeePayrollDetailsByEmployeeId,
			IDictionary<int, IPayrollCategoryProjection> payrollCategories,
			IEnumerable<IEmployeePaymentTemplate> employeePaymentTemplates,
			IPayRun payRun,
			IDictionary<int, ICardLookup> cardLookupList,
			IDictionary<int, IEmploymentClassificationLookup> employmentClassificationLookups,
			IDictionary<int, IJobLookup> jobsLookups)
		{
			if (Context.Presenter.HasFormsOpen(UIViewType.ProcessPayroll_PayEmployee))
			{
				_messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.ProcessPayroll_PreviewPayDetailsErroeMessage);
				return;
			}

			// Read here so the report gets the current phase 2 registration state for this
			// context.
			var isStpPhase2 = _stpCategoryUiHelper.GetStpPhase2Registration(Context);

			// The report looks these values up by key, so the key strings must stay exactly as
			// written.
			var reportContext = new RFDataParameterCollection
			{
				{"EmployeePayrollDetailsByEmployeeId", employeePayrollDetailsByEmployeeId},
				{"PayrollCategories", payrollCategories},
				{"EmployeePaymentTemplates", employeePaymentTemplates},
				{"PayRun", payRun},
				{"CardsLookup", cardLookupList},
				{"EmploymentClassificationLookups", employmentClassificationLookups},
				{"JobsLookup", jobsLookups},
				{"IsStpPhase2", isStpPhase2}
			};

			// Telemetry is recorded before the report runs, so a report that fails is still
			// counted as a preview.
			ReportTracker.Track(reportType.ToString(), ReportInvokeAction.Preview.ToString());
			reportsFactory.RunReport(reportType, reportContext, false);
		}
		#region Navigate to Edit

		/// <summary>
		/// Used by the error and warning handlers to reopen the template behind a validation
		/// result; results not tied to a UIEmployeePaymentTemplate are ignored.
		/// </summary>
		private void LaunchPayEmployeeTemplate(IUIValidationResult validationResult)
		{
			var employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			if (employeePaymentTemplate == null) return;

			LaunchPayEmployeeTemplate(employeePaymentTemplate);
		}

		/// <summary>
		/// If a pay-employee form for this employee is already open, it is brought forward instead.
		/// Otherwise a clone of the template is edited, so the container's copy stays unchanged
		/// until the refresh callback swaps the edited one in.
		/// </summary>
		public void LaunchPayEmployeeTemplate(IEmployeePaymentTemplate template)
		{
			if (template == null)
				return;

			int employeeId = template.EmployeeId;

			if (Context.Presenter.ReactivateFirstFormOfType(UIViewType.ProcessPayroll_PayEmployee, employeeId)) return;

			IEmployeePaymentTemplate entityClone = GetEntityClone(template);

			IPayRunContainer container = Context.GetContainerObject();

			// The pay run and reference data travel with the clone in ProcessPayrollArgs;
			// ProcessNotificationArgs later reads the edited template back from the first entity
			// parameter.
			EntityInfo entityInfo =
				new EntityInfo(typeof(UIEmployeePaymentTemplate), employeeId,
				EditMode.Edit, new ProcessPayrollArgs(container.PayRun, entityClone, container.ReferenceDataContainer));

			Context.Presenter.ShowUIView(UIViewType.ProcessPayroll_PayEmployee, entityInfo,
				EmployeePaymentTemplateRefreshMethod);
		}

		/// <summary>
		/// Rows for employees that no longer exist are blocked with a warning whose name slot is
		/// filled with an empty string.
		/// </summary>
		public void LaunchPayEmployeeTemplate(UIEmployeePaymentTemplateSummary template)
		{
			if (template == null)
				return;

			if (!template.IsEmployeeExist)
			{
				_messageBoxAlert.Show(MessageBoxAlertType.Warning,
					String.Format(Languages.SelectEditEmployeesPay_EmployeeDoesNotExist, String.Empty));
				return;
			}

			LaunchPayEmployeeTemplate(template.BusinessObject);
		}

		#endregion

		/// <summary>
		/// Cloning keeps unsaved edits in the child form apart from the template held by the
		/// container and the row.
		/// </summary>
		private IEmployeePaymentTemplate GetEntityClone(IEmployeePaymentTemplate template)
		{
			return ProjectionCloneUtility.Clone(template);
		}

		/// <summary>
		/// Callback handed to the pay-employee form; it runs when that form reports its result.
		/// </summary>
		private void EmployeePaymentTemplateRefreshMethod(UINotificationArgs args)
		{
			ProcessNotificationArgs(args);
		}

		/// <summary>
		/// Expects the entity parameters to be an object array whose first item is the
		/// ProcessPayrollArgs built in LaunchPayEmployeeTemplate. Single throws if no row, or more
		/// than one row, has the edited employee's id.
		/// </summary>
		internal void ProcessNotificationArgs(UINotificationArgs args)
		{
			var processPayrollArgs = (ProcessPayrollArgs)((Object[])args.Entity.Parameters)[0];

			var employeeId = processPayrollArgs.EmployeePaymentTemplate.EmployeeId;

			var uiEmployeePaymentTemplateSummary = EmployeePaymentTemplateSummaries.Single(a => a.EmployeeId == employeeId);
			// The row's business object is the same instance held in the container. Removing it by
			// reference before adding the edited template keeps one template per employee.
			var oldTemplateClone = uiEmployeePaymentTemplateSummary.BusinessObject;
			var updatedTemplate = processPayrollArgs.EmployeePaymentTemplate;

			IPayRunContainer container = Context.GetContainerObject();
			container.EmployeePaymentTemplates.Remove(oldTemplateClone);
			container.EmployeePaymentTemplates.Add(updatedTemplate);
			// Re-points the row at the edited template and refreshes its grid values, then
			// recomputes the count and the total.
			uiEmployeePaymentTemplateSummary.InjectBusinessObject(updatedTemplate);
			uiEmployeePaymentTemplateSummary.UpdateGridLineChanges();
			this.EmployeeSelectionChanged();
		}

		/// <summary>
		/// Returns true and brings the first open pay-employee form forward when any is open. The
		/// warning text depends on whether the user is moving on to record payments.
		/// </summary>
		public bool IsPayEmployeeTemplateFormOpen(bool isNextPageProcessPayments)
		{
			// Put focus on the Pay Preview
			if (Context.Presenter.HasFormsOpen(UIViewType.ProcessPayroll_PayEmployee))
			{
				_messageBoxAlert.Show(MessageBoxAlertType.Warning,
					isNextPageProcessPayments ? Languages.ProcessPayroll_ClosePayEmployeeFormsRecord : Languages.ProcessPayroll_ClosePayEmployeeFormsContinuing,
					MessageBoxAlertButtons.Ok);
				Context.Presenter.ReactivateFirstFormOfType(UIViewType.ProcessPayroll_PayEmployee, null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Leaving is cancelled while a pay-employee form is open. When closing backward with rows
		/// present, the user chooses: no answer or Cancelled keeps the page, NewPay saves the
		/// ticked employees, and any other choice leaves without saving.
		/// </summary>
		public void AskToSaveEmployeePaymentTemplatesBeforeClosing(PageLeavingEventArgs args, bool isFormClosing)
		{
			if (IsPayEmployeeTemplateFormOpen(args.Moving == MovingDirection.Forward))
			{
				args.Cancel = true;
				return;
			}

			if (isFormClosing && EmployeePaymentTemplateSummaries.Any() && args.Moving == MovingDirection.Backward)
			{
				var entityInfo = new EntityInfo(typeof(UIPayRun), null, null);
				var dialogResult = Context.Presenter.ShowUIViewDialog(UIViewType.ProcessPayroll_ShouldSaveBeforeExit, entityInfo);
				// The null result is tested first because casting null to the enum would throw.
				if (((dialogResult == null) || ((ActivePayRunState)dialogResult == ActivePayRunState.Cancelled)))
				{
					args.Cancel = true;
					return;
				}

				if ((ActivePayRunState)dialogResult == ActivePayRunState.NewPay)
				{
					SaveEmployeePaymentTemplates();
				}
			}
		}

		/// <summary>
		/// Same page-leaving rules as AskToSaveEmployeePaymentTemplatesBeforeClosing, but it saves
		/// without asking.
		/// </summary>
		public void SaveEmployeePaymentTemplatesBeforeClosing(PageLeavingEventArgs args, bool isFormClosing)
		{
			if (IsPayEmployeeTemplateFormOpen(args.Moving == MovingDirection.Forward))
			{
				args.Cancel = true;
				return;
			}

			if (isFormClosing && EmployeePaymentTemplateSummaries.Any() && args.Moving == MovingDirection.Backward)
			{
				SaveEmployeePaymentTemplates();
			}
		}

		/// <summary>
		/// Only the ids of ticked employees are saved; the wait animation is disposed even if
		/// saving throws.
		/// </summary>
		private void SaveEmployeePaymentTemplates()
		{
		    var employeeIds =
				EmployeePaymentTemplateSummaries.Where(ept => ept.Checked)
				    .Select(e => e.EmployeeId)
				    .ToArray();

			using (Context.Presenter.CreateWaitAnimation(""))
			{
				Context.SavePayRunDocument(employeeIds);
			}
		}

		/// <summary>
		/// Only Yes counts as consent; No, None, and any other result such as Cancel return false.
		/// </summary>
		public bool AskUserToConfirmRecordOfPayroll()
		{
			DialogResult result = this.DisplayPayrunConfirmation();

			switch (result)
			{
				case DialogResult.Yes:
					return true;
				case DialogResult.No:
				case DialogResult.None:
					return false;
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds the confirmation from the tick count. The suffix is s only for more than one, so
		/// 3 ticked gives s and 1 gives an empty suffix.
		/// </summary>
		private DialogResult DisplayPayrunConfirmation()
		{
			int recordedTransactions = this.EmployeePaymentTemplateSummaries.Count(a => a.Checked);
			string pluralTo = recordedTransactions > 1 ? "s" : string.Empty;

			string payrunConfirmationMessage = string.Format(Languages.SelectEditEmployeesPayController_PayRecordConfirm, recordedTransactions, pluralTo);
			string payrunCountAlert = string.Format(Languages.SelectEditEmployeesPayController_PayRecordCountAlert, recordedTransactions, pluralTo);
			// The disclaimer, the help file and a non-zero link length are used only for a single
			// touch payroll registered business.
			string nonStpDisclaimer = Context.IsStpRegistered ? Languages.SelectEditEmployeesPayController_PayRecordNonSTPDisclaimer : string.Empty;
			string sttMessage = Context.IsStpRegistered ? $"{payrunCountAlert}{Environment.NewLine}{nonStpDisclaimer}" : payrunCountAlert;
			string helpfileUrl = Context.IsStpRegistered ? "getready_stp.htm" : null;
			// The last 10 characters of the detail text become a help link. For example, a
			// 120-character text puts the link at 110 for 10 characters; when not registered, the
			// length is 0, so no link is shown.
			int clickableTextPosition = sttMessage.Length - 10;
			int clickableTextLength = Context.IsStpRegistered ? 10 : 0;

			DialogResult result = _messageBoxAlert.Show(MessageBoxAlertType.Question, payrunConfirmationMessage, MessageBoxAlertButtons.YesNo,
				Languages.BaseUIViewForm_ButtonGenericRecord, string.Empty, Languages.BaseUIViewForm_ButtonTextCancel,
				sttMessage, clickableTextPosition, clickableTextLength, helpfileUrl);
			return result;
		}

		/// <summary>
		/// The flag is true when at least one row exists, and only then is the user asked. Any
		/// answer but Yes returns false; with no rows it returns true without asking.
		/// </summary>
		public bool AskToResetActivePayRun()
		{
			bool allTemplatesEmpty = EmployeePaymentTemplateSummaries.Any();

			if (allTemplatesEmpty
				&& _messageBoxAlert.Show(MessageBoxAlertType.Question,
					Languages.ProcessPayroll_ResetAdjustmentsConfirmation,
					MessageBoxAlertButtons.YesNo) != DialogResult.Yes)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Saving runs through this controller's own processing rather than the container service.
		/// </summary>
		protected override bool SaveViaContainerService => false;

		/// <summary>
		/// Validates each summary row's template as an aggregate against reference data built from
		/// the container and pay run. Objects that are not summary rows are skipped, and null input
		/// yields no results.
		/// </summary>
		protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
		{
			if (uiObjects == null)
			{
				return Enumerable.Empty<IUIValidationResult>();
			}

			var employeePaymentTemplates = uiObjects.OfType<UIEmployeePaymentTemplateSummary>().Select(a => a.BusinessObject).ToList();

			var container = Context.GetContainerObject();
			var referenceData = Context.GetPayRunValidationReferenceData(container.ReferenceDataContainer, container.PayRun);

			var service = Context.CreateService<IPayRunValidationService>();

			var validationResults = new List<IValidationResult>();

			employeePaymentTemplates.ForEach(
				templateToValidate => validationResults.AddRange(service.ValidateAggregate(templateToValidate, referenceData)));

			// Converts the business validation results into UI results attached to the full
			// objects, so the handlers below can recover templates from them.
			return Context.AddFullObjectIValidationResultsToUIValidationResults(validationResults);
		}

		public bool IsStpEnabled => Context.IsStpRegistered;

		/// <summary>
		/// The negation of IsStpPhase2, so any business not on phase 2 counts as phase 1.
		/// </summary>
		public bool IsStp1AndDeprecated => !IsStpPhase2;

		public bool IsStpPhase2 => Context.IsStpPhase2;

		/// <summary>
		/// Generated on the first record attempt when empty and reused afterwards, so data
		/// validation, execution and a later declaration share one id.
		/// </summary>
		public Guid PayRunId { get; set; }

		/// <summary>
		/// Logs in for the company file named after the current company and returns the token;
		/// callers treat a blank token as a failed login.
		/// </summary>
		public string GetAuthToken()
		{
			CompanyFileInformation companyInfo = new CompanyFileInformation { CompanyFileName = Context.Company.CompanyName };
			return IdamAuthenticator.LogInAndGetAuthToken(companyInfo);
		}

		/// <summary>
		/// Returns false when the business is not registered or no token is obtained. Otherwise it
		/// sends all pay events and returns true, whatever the send reports.
		/// </summary>
		public bool CanLaunchPayrollReportingPortal()
		{
			if (!IsStpEnabled) return false;

			string accessToken = GetAuthToken();
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				return false;
			}

			Context.SendAllPayEvents(accessToken);
			return true;
		}

		/// <summary>
		/// Read from application settings, with a built-in default when the key is absent.
		/// </summary>
		public string ValnevikAppUrl => ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", "https://app.example/");
		
		/// <summary>
		/// Declares the run under the current PayRunId with a freshly fetched token, and returns
		/// whatever errors the service reports.
		/// </summary>
		public IEnumerable<IValidationResult> DeclareStpPayRun(string declarerName, string userRole)
		{
			var container = new DeclareStpPayRunContainer()
			{
				PayrunId = PayRunId,
				AuthToken = GetAuthToken(),
				DeclarerName = declarerName,
                UserRole = userRole
			};

			var service = Context.CreateService<IPayRunContainerService>();

			var stpErrors = service.DeclareStpPayRun(container);
			return stpErrors;
		}

		private IIdamAuthenticator _idamAuthenticator;
		/// <summary>
		/// Created on first use when none was injected.
		/// </summary>
		private IIdamAuthenticator IdamAuthenticator => _idamAuthenticator ??= new IdamAuthenticator(IdamClient.Instance, Context);

		/// <summary>
		/// Records only the ticked templates, not the filtered objects passed in. For a registered
		/// business it first runs a readiness check, may ask whether the run is an adjustment, and
		/// for phase 2 runs data validation. Returning false from any of these steps aborts without
		/// recording.
		/// </summary>
		protected override bool SaveChangesProcessAllObjects(IEnumerable<IUIObject> filteredObjectsToSave)
		{
			var employeePaymentTemplates = CheckedEmployeePaymentTemplates.Select(a => a.BusinessObject).ToList();

			// Stays false unless the adjustment question is asked and the user picks Yes; it is
			// then passed as the adjustment flag to both validation and execution.
			var isNotAdjustment = false;

			if (PayRunId == Guid.Empty)
			{
				PayRunId = Guid.NewGuid();
			}

			if (IsStpEnabled)
			{
				// HandleReadinessErrorsForStpPhase1 returns false, so this step never stops
				// recording.
				if(HandleReadinessErrorsForStpPhase1(employeePaymentTemplates))
                    return false;

				// Asked only for phase 2 when the context says an adjustment check is required.
				// Yes sets the flag, No clears it, and Cancel or closing the box stops recording;
				// the last 11 characters of the message become a help link.
				if(!IsStp1AndDeprecated && Context.CheckAdjustmentRequired())
				{
					string messageBoxText = Languages.SingleTouchPayroll_CheckAdjustment_Message;
					DialogResult result = _messageBoxAlert.Show(MessageBoxAlertType.Question, Languages.SingleTouchPayroll_CheckAdjustment_Title, MessageBoxAlertButtons.YesNoCancelOr,
						Languages.SingleTouchPayroll_CheckAdjustment_YesButtonText, Languages.SingleTouchPayroll_CheckAdjustment_NoButtonText, Languages.BaseUIViewForm_ButtonTextCancel,
						messageBoxText, messageBoxText.Length - 11, 11, Constants.SingleTouchPayroll_Payrun_AdjustmentHelpFile);

					switch (result)
					{
						case (DialogResult.Yes):
							isNotAdjustment = true;
							break;
						case (DialogResult.No):
							isNotAdjustment = false;
							break;
						case (DialogResult.Cancel):
						default:
							return false;
					}
				}

				// Data validation runs only for phase 2 and stops recording when the user
				// cancelled a retry or chose to review the reported errors.
				if (IsStpPhase2 && HandleDataValidation(employeePaymentTemplates, isNotAdjustment))
				{
					return false;
				}

			}

			using (Context.Presenter.CreateWaitAnimation(""))
			{
				// The local clock stamps the run, and the wait animation is removed even when
				// execution or the throw below fails.
				var savePayrunResult = Context.ExecutePayRun(employeePaymentTemplates, DateTime.Now,
				string.Empty, PayRunId, isNotAdjustment);

				var validationResults = savePayrunResult.ToList();
				// Only Error severity blocks recording. For example, results with two warnings and
				// no errors are recorded and tracked.
				if (ErrorsFrom(validationResults).Any())
				{
					throw new HuxleyValidationException(validationResults);
				}

				PayRunTracker().TrackPayRunRecord();

				return true;
			}
		}

		/// <summary>
		/// Returns the stored tracker when present, otherwise a new one.
		/// </summary>
		private PayRunTelemetryTracker PayRunTracker()
		{
			return _payRunTracker ?? new PayRunTelemetryTracker(this);
		}

		/// <summary>
		/// Returns false for any input, so recording continues.
		/// </summary>
		protected bool HandleReadinessErrorsForStpPhase1(IEnumerable<IEmployeePaymentTemplate> selectedTemplates)
		{
			return false;
		}

		/// <summary>
		/// Checks the ticked employees together with the payroll categories their lines use. If
		/// problems come back and the user picks the update details button (OK), the detail view
		/// opens and true is returned.
		/// </summary>
		private bool IsShowReadinessCheckErrors(IEnumerable<IEmployeePaymentTemplate> selectedTemplates)
		{
			var filter = new SingleTouchPayrollReadinessCheckFilter
			{
				EmployeeIds = selectedTemplates.Select(ept => ept.EmployeeId).ToList(),
				PayrollCategoryIds = GetPayrunPayrollCategoryIds(selectedTemplates)
			};

			IEnumerable<IValidationResult> payrunStpErrors;

			using (Context.Presenter.CreateWaitAnimation(""))
			{
				payrunStpErrors = Context.ValidatePayrunForStp(filter);
			}

			if (payrunStpErrors.Any() &&
				_messageBoxAlert.Show(
				MessageBoxAlertType.Warning,
				Languages.SingleTouchPayroll_PrePayrun_ReadinessCheck_Message,
				Languages.SingleTouchPayroll_PrePayrun_ReadinessCheck_Title,
				MessageBoxAlertButtons.OkCancel,
				"Update details",
				"",
				"Record") == DialogResult.OK)
			{
				var entityInfo = new EntityInfo(null, null, EditMode.View, filter, payrunStpErrors);
				Context.Presenter.ShowUIView(UIViewType.ProcessPayroll_SingleTouchReadinessErrorDetail, entityInfo);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Disables the controls of whichever form is active; a missing active form is skipped.
		/// </summary>
		private void DisableSelectEditEmployeesPayControls()
		{
			var view = Context.Presenter.GetActiveForm();
			view?.GetMainContainer().DisableControls();
		}

		/// <summary>
		/// Passes the stored results, this controller and the parameters to the pay event error
		/// view.
		/// </summary>
		private void ShowDataValidationResults(SingleTouchPayrollDataValidationParams dataValidationParams)
		{
			var entityInfo = new EntityInfo(null, null, EditMode.View, DataValidationResults, this, dataValidationParams);
			Context.Presenter.ShowUIView(UIViewType.SingleTouchPayroll_PayEventErrorDetail, entityInfo);
		}

		/// <summary>
		/// Returns true to stop recording. The cancel flag is cleared first so a cancellation from
		/// an earlier attempt does not carry over.
		/// </summary>
		private bool HandleDataValidation(IEnumerable<IEmployeePaymentTemplate> selectedTemplates, bool isAdjustment)
		{
			_isCanceledRetryDataValidation = false;
			// The token and timestamp are taken once here and reused on every retry in this
			// attempt.
			var dataValidationParams = new SingleTouchPayrollDataValidationParams()
			{
				DateOccured = DateTime.Now,
				AuthToken = GetAuthToken(),
				PayRunId = PayRunId,
				IsAdjustment = isAdjustment
			};

			// May recurse through retries when the service fails.
			GetSingleTouchPayrollDataValidationResults(selectedTemplates, dataValidationParams);

			if (_isCanceledRetryDataValidation)
			{
				return true;
			}

			if (DataValidationResults.Any() && IsShowValidationResultDialog(dataValidationParams))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Results are reset before the call. A service exception leads to the try again, record or
		/// cancel prompt, while any other exception sets the cancel flag and is rethrown to the
		/// caller.
		/// </summary>
		private void GetSingleTouchPayrollDataValidationResults(IEnumerable<IEmployeePaymentTemplate> selectedTemplates, SingleTouchPayrollDataValidationParams dataValidationParams)
		{
			DataValidationResults = new List<IPayrunValidationError>();

			try
			{
				using (Context.Presenter.CreateWaitAnimation(Languages.SingleTouchPayroll_PrePayrun_DataValidation_Splash_Description))
				{
					var container = Context.GetContainerObject();
					DataValidationResults = Context.PayrunDataValidationForStp(selectedTemplates, container, dataValidationParams.DateOccured, dataValidationParams.AuthToken, dataValidationParams.PayRunId, dataValidationParams.IsAdjustment);
				}
			}
			catch (HuxleySingleTouchPayrollServiceException)
			{
				HandleDataValidationException(selectedTemplates, dataValidationParams);
			}
			catch
			{
				_isCanceledRetryDataValidation = true;
				throw;
			}
		}

		/// <summary>
		/// The update details button (OK) disables the page controls and opens the error detail,
		/// returning true to stop recording; Record (Cancel) returns false and recording goes on.
		/// </summary>
		private bool IsShowValidationResultDialog(SingleTouchPayrollDataValidationParams dataValidationParams)
		{
			if (_messageBoxAlert.Show(
			MessageBoxAlertType.Warning,
			Languages.SingleTouchPayroll_PrePayrun_DataValidation_Message,
			Languages.SingleTouchPayroll_PrePayrun_DataValidation_Title,
			MessageBoxAlertButtons.OkCancel,
			"Update details",
			string.Empty,
			"Record") == DialogResult.OK)
			{
				DisableSelectEditEmployeesPayControls();
				ShowDataValidationResults(dataValidationParams);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Yes retries with the same parameters and token, so repeated failures keep asking. No,
		/// shown as Record, leaves the results empty and lets recording continue. Cancel sets the
		/// flag that stops recording.
		/// </summary>
		private void HandleDataValidationException(IEnumerable<IEmployeePaymentTemplate> selectedTemplates, SingleTouchPayrollDataValidationParams dataValidationParams)
		{
			var button = _messageBoxAlert.Show(
				MessageBoxAlertType.Warning,
				Languages.SingleTouchPayrun_DataValidation_ServiceDown_Message,
				Languages.SingleTouchPayrun_DataValidation_ServiceDown_Title,
				MessageBoxAlertButtons.YesNoCancelOr,
				"Try again",
				"Record",
				"Cancel");

			if (button == DialogResult.Yes)
			{
				GetSingleTouchPayrollDataValidationResults(selectedTemplates, dataValidationParams);
			}
			else if (button == DialogResult.Cancel)
			{
				_isCanceledRetryDataValidation = true;
			}
		}


		/// <summary>
		/// Collects the distinct non-zero category ids over all lines of the given templates. Lines
		/// of an unrecognised type give 0 and are dropped; for example, ids 5, 0, 5 and 7 give 5
		/// and 7.
		/// </summary>
		private List<int> GetPayrunPayrollCategoryIds(IEnumerable<IEmployeePaymentTemplate> selectedTemplates)
		{
			return selectedTemplates
				.SelectMany(et => et.Lines.Select(GetPayrollCategoryId))
				.Where(pId => pId != default)
				.Distinct()
				.ToList();
		}

		/// <summary>
		/// Tests the line types in order and returns the id of the first match, so a line
		/// implementing several of these interfaces gets the earliest one's id.
		/// </summary>
		protected int GetPayrollCategoryId(IEmployeePaymentTemplateLineBase line)
		{
			if (line is IEmployeePaymentTemplateLine)
			{
				return (line as IEmployeePaymentTemplateLine).PayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateHourlyWagesLine)
			{
				return (line as IEmployeePaymentTemplateHourlyWagesLine).HourlyWagesPayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateDeductionLine)
			{
				return (line as IEmployeePaymentTemplateDeductionLine).DeductionPayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateSuperannuationExpenseLine)
			{
				return (line as IEmployeePaymentTemplateSuperannuationExpenseLine).SuperannuationExpensePayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateTaxLine)
			{
				return (line as IEmployeePaymentTemplateTaxLine).TaxPayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine)
			{
				return (line as IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine).SuperannuationDeductionBeforeTaxPayrollCategoryId;
			}

			if (line is IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine)
			{
				return (line as IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine).SuperannuationDeductionAfterTaxPayrollCategoryId;
			}

			return 0;
		}

		/// <summary>
		/// A missing token shows a warning whose 9 characters starting at position 170 become a
		/// help link, and returns false. Otherwise it returns whether sending all pay events
		/// succeeded.
		/// </summary>
		public bool SendPayEvent()
		{
			if (!IsStpEnabled) return false;

			string accessToken = GetAuthToken();
			if (string.IsNullOrWhiteSpace(accessToken))
			{
				_messageBoxAlert.Show(MessageBoxAlertType.Warning,
					Languages.SingleTouchPayroll_SendPayEvent_InvalidToken_TitleCaption,
					MessageBoxAlertButtons.Ok,
					string.Empty,
					Languages.ButtonTextGotIt,
					string.Empty,
					Languages.SingleTouchPayroll_SendPayEvent_InvalidToken_Message,
					170,
					9,
					Constants.SingleTouchPayroll_SendPayEvent_ReportLater_LearnHow_Website);

				return false;
			}

			using (Context.Presenter.CreateWaitAnimation(""))
			{
				return Context.SendAllPayEvents(accessToken).IsSuccess;
			}
		}

		/// <summary>
		/// Even with no failures the user must confirm recording, and declining makes the save
		/// invalid; failures go to the base handling.
		/// </summary>
		protected override ValidationResult HandleSaveValidationResults(IEnumerable<IUIValidationResult> validationResults)
		{
			if (!validationResults.FailsValidation())
			{
				return AskUserToConfirmRecordOfPayroll() ? ValidationResult.Valid : ValidationResult.Invalid;
			}

			return base.HandleSaveValidationResults(validationResults);
		}

		/// <summary>
		/// Only UI validation exceptions are handled, through the error chain; anything else
		/// returns false so the caller deals with it.
		/// </summary>
		public bool HandleSaveErrors(Exception exception)
		{
			if (exception == null) return false;
			if (!(exception is HuxleyUIValidationException uiValidationException)) return false;

			return OnValidationError(uiValidationException.ValidationResults.ToList());
		}

		/// <summary>
		/// Handles only the invalid-schema service error and returns true for it, whether or not
		/// the user opens the readiness check.
		/// </summary>
		public bool DisplayInvalidStpPayloadMessageBox(Exception exception)
		{
			if (exception is HuxleySingleTouchPayrollServiceException stpException
				&& stpException.ExceptionCode == ValidationCodes.STPServicePayloadInvalidSchema)
			{
				string titleText = Languages.SingleTouchPayrollServiceInvalidPayload_Title;
				string messageText = Languages.SingleTouchPayrollServiceInvalidPayload_Message;
				string checkPayrollText = Languages.SingleTouchPayrollServiceInvalidPayload_CheckPayrollDetailsBtnText;

				var result = _messageBoxAlert.Show(MessageBoxAlertType.Warning, messageText, titleText, MessageBoxAlertButtons.OkCancel,
					checkPayrollText, null, "C&ancel");
				if (result == DialogResult.OK)
				{
					LaunchSingleTouchPayrollReadinessCheck();
				}

				return true;
			}

			return false;
		}

		private void LaunchSingleTouchPayrollReadinessCheck()
		{
			var entityInfo = new EntityInfo(null, null, EditMode.View);
			Context.Presenter.ShowUIView(UIViewType.ProcessPayroll_SingleTouchExceptionReport, entityInfo);
		}

		/// <summary>
		/// Handlers run in this priority order, and the first one that finds its code reports it
		/// and stops the chain. So only one error is shown per save, even when several exist.
		/// </summary>
		private bool OnValidationError(List<IUIValidationResult> errors)
		{
			if (HandleEmployeeDoesNotExistError(errors)) return true;
			if (HandleInActiveEmployeeError(errors)) return true;
			if (HandleTerminatedEmployeeError(errors)) return true;
			if (HandlePayrollCategoryDoesNotExistError(errors)) return true;
			if (HandleJobDoesNotExistError(errors)) return true;
			if (HandleJobIsAHeaderJobError(errors)) return true;
			if (HandleForeignKeyError(errors)) return true;
			if (HandleEntitlementPayrollCategoryError(errors)) return true;
			if (HandleCategoryRequiredError(errors)) return true;
			return false;
		}

		/// <summary>
		/// This handler shows a message but does not reopen the template.
		/// </summary>
		private bool HandleEmployeeDoesNotExistError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateEmployeeDoesNotExist).FirstOrDefault();
			if (error == null) return false;

			string message = GetEmployeeDoesNotExistErrorMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning, message, MessageBoxAlertButtons.Ok);
			return true;
		}

		private bool HandleJobDoesNotExistError(IEnumerable<IUIValidationResult> validationResults)
		{
			// Either the template-level or the line-level code triggers this handler.
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateJobDoesNotExists, ValidationCodes.EmployeePaymentTemplateLineJobDoesNotExists).FirstOrDefault();
			if (error == null) return false;

			var message = GetJobDoesNotExistErrorMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleJobIsAHeaderJobError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateJobIsAHeaderJob).FirstOrDefault();
			if (error == null) return false;

			var message = GetJobIsAHeaderJobErrorMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, Languages.SelectEditEmployeesPay_JobIsAHeaderJob_Title, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandlePayrollCategoryDoesNotExistError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplatePayrollCategoryDoesNotExists, ValidationCodes.EmployeePaymentTemplateLinePayrollCategoryDoesNotExists).FirstOrDefault();
			if (error == null) return false;

			var message = GetPayrollCategoryDoesNotExistErrorMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleForeignKeyError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateForeignKey).FirstOrDefault();
			if (error == null) return false;

			var message = GetForeignKeyValidationMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleTerminatedEmployeeError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateEmployeeTerminated)
				.FirstOrDefault();
			if (error == null) return false;

			var message = Languages.Enum_ValidationCodes_EmployeePaymentTemplate_EmployeeTerminated;
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleInActiveEmployeeError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error =
				validationResults.OfErrorType(ValidationCodes.EmployeePaymentTemplateEmployeeInactive)
					.FirstOrDefault();
			if (error == null) return false;

			var message = Languages.Enum_ValidationCodes_EmployeePaymentTemplate_EmployeeInactive;
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleCategoryRequiredError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error = validationResults.OfErrorType(ValidationCodes.CategoryIdRequired).FirstOrDefault();
			if (error == null) return false;

			string message = GetCategoryNotSpecifiedMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning, message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		private bool HandleEntitlementPayrollCategoryError(IEnumerable<IUIValidationResult> validationResults)
		{
			var error =
				validationResults.OfErrorType(
					ValidationCodes.EmployeePaymentTemplateInvalidWeekDaysWorkedIncompletePayrollCategory,
					ValidationCodes.EmployeePaymentTemplateDeletedDaysAvailablePayrollCategory).
					FirstOrDefault();
			if (error == null) return false;

			var message = GetIncompleteTemplatesErrorMessage(error);
			_messageBoxAlert.Show(MessageBoxAlertType.Warning,
				message, MessageBoxAlertButtons.Ok);
			LaunchPayEmployeeTemplate(error);
			return true;
		}

		/// <summary>
		/// Asks for record confirmation first; if the user declines, no warnings are shown.
		/// Otherwise every warning handler must agree before the save proceeds.
		/// </summary>
		public void HandleSaveWarnings(IUIWarningConfirmationEventArgs confirmation)
		{
			confirmation.Proceed = AskUserToConfirmRecordOfPayroll();
			if (!confirmation.Proceed) return;

			confirmation.Proceed = OnValidationWarning(confirmation.Warnings.ToList());
		}

		/// <summary>
		/// Each handler returns true to continue, and the first false stops, so later warnings are
		/// not shown.
		/// </summary>
		private bool OnValidationWarning(List<IUIValidationResult> warnings)
		{
			if (!HandleNegativeNetAmountWarning(warnings)) return false;
			if (!HandlePayAmountWarning(warnings)) return false;
			if (!HandleJobWarning(this, warnings)) return false;
			if (!HandleDuplicateChequeNumberWarning(warnings)) return false;
			return true;
		}

		/// <summary>
		/// One prompt covers all negative net amounts. Cancel reopens the first affected template
		/// and stops; OK switches every affected template to cash payment and continues.
		/// </summary>
		private bool HandleNegativeNetAmountWarning(IEnumerable<IUIValidationResult> validationResults)
		{
			var warnings =
				validationResults.OfWarningType(ValidationCodes
					.EmployeePaymentTemplate_PayrunRules_NetAmountNegative);
			if (warnings.IsEmpty())
			{
				return true;
			}
			var validationResult = warnings.FirstOrDefault();
			if (validationResult == null) return true;
			var result = MessageBoxAlert.Show(MessageBoxAlertType.Information, GetNegativeAmountWarningMessage(),
				MessageBoxAlertButtons.OkCancel);
			if (result == DialogResult.Cancel)
			{
				LaunchPayEmployeeTemplate(validationResult);
				return false;
			}

			ChangePaymentMethodToCash(warnings);
			return true;
		}

		/// <summary>
		/// Asks once per zero-amount warning: No drops that employee from the run, Cancel stops at
		/// once, and Yes keeps them. Dropped rows are then unticked, and the save proceeds only if
		/// ticked rows remain, so dropping every employee stops it.
		/// </summary>
		private bool HandlePayAmountWarning(IEnumerable<IUIValidationResult> validationResults)
		{
			var warnings = validationResults.OfWarningType(ValidationCodes.EmployeePaymentTemplateInvalidPayAmount);
			if (warnings.IsEmpty())
			{
				return true;
			}

			var ignoredTemplates = new List<IEmployeePaymentTemplate>();
			foreach (var warning in warnings)
			{
				var result = MessageBoxAlert.Show(MessageBoxAlertType.Information, GetZeroPayAmountWarningMessage(warning),
					MessageBoxAlertButtons.YesNoCancelOr);
				if (result == DialogResult.No)
				{
					ignoredTemplates.Add(EmployeePaymentTemplateFrom(warning));
				}
				if (result == DialogResult.Cancel)
				{
					return false;
				}
			}

			if (ignoredTemplates.IsEmpty())
				return true;

			foreach (var employeePaymentTemplate in ignoredTemplates)
			{
				// Rows are matched by reference to the template instance taken from the warning.
				var templateToDeselect = CheckedEmployeePaymentTemplates.FirstOrDefault(templateSummary => templateSummary.BusinessObject == employeePaymentTemplate);
				if (templateToDeselect != null && templateToDeselect.Checked)
				{
					templateToDeselect.Checked = false;
				}
			}
			InvokePropertyChanged(this, "HasEmployeesSelected");

			return CheckedEmployeePaymentTemplates.Any();
		}

		/// <summary>
		/// Each missing-job warning is asked about in turn. Yes opens that employee's template and
		/// stops, Cancel stops, and No moves on; the result is true only when every warning got No.
		/// </summary>
		private bool HandleJobWarning(SelectEditEmployeesPayController controller, IEnumerable<IUIValidationResult> validationResults)
		{
			var warnings = validationResults.OfWarningType(ValidationCodes.EmployeePaymentTemplateJobMissing, ValidationCodes.EmployeePaymentTemplateLineJobMissing);
			if (warnings.IsEmpty())
			{
				return true;
			}

			foreach (var warning in warnings)
			{
				var result = MessageBoxAlert.Show(MessageBoxAlertType.Information, GetJobWarningMessage(warning),
					MessageBoxAlertButtons.YesNoCancelOr);
				if (result == DialogResult.Cancel)
				{
					return false;
				}
				if (result == DialogResult.Yes)
				{
					controller.LaunchPayEmployeeTemplate(warning);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// One OK or Cancel prompt covers all duplicate cheque numbers, and only OK continues.
		/// </summary>
		private bool HandleDuplicateChequeNumberWarning(IEnumerable<IUIValidationResult> validationResults)
		{
			if (!validationResults.ContainsWarningFor(ValidationCodes.ChequeNumberExistsAlready)) { return true; }

			string message = GetDuplicateChequeNumberValidationMessage(ProductProfile, validationResults);
			return MessageBoxAlert.Show(MessageBoxAlertType.Information, message, MessageBoxAlertButtons.OkCancel)
				== DialogResult.OK;
		}

		/// <summary>
		/// Templates already paid by cash are left alone, and results with no template are skipped.
		/// </summary>
		private void ChangePaymentMethodToCash(IEnumerable<IUIValidationResult> validationResults)
		{
			validationResults.Select(validationResult => new
			{
				validationResult = validationResult,
				employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult)
			})
			.Where(a => a.employeePaymentTemplate != null)
			.Where(a => a.employeePaymentTemplate.PaymentMethod != PaymentMethodEmployee.Cash)
			.Select(a => a.employeePaymentTemplate)
			.ForEach(employeePaymentTemplate => { employeePaymentTemplate.PaymentMethod = PaymentMethodEmployee.Cash; });

		}

		#region ErrorMessageFormatters

		/// <summary>
		/// Joins the string form of each affected template with commas into the localised text for
		/// multiple duplicates.
		/// </summary>
		private string GetDuplicateChequeNumberValidationMessage(IUIProductProfile productProfile, IEnumerable<IUIValidationResult> validationResults)
		{
			var duplicateChequesTemplates =
					validationResults.OfWarningType(ValidationCodes.ChequeNumberExistsAlready)
						.Select(EmployeePaymentTemplateFrom)
						.ToList();

			var validationMessage = LocalisationUtils.GetLocalisedText(
				"Enum_ValidationCodes_BusinessEvent_DuplicateChequeNumber_Multiple", productProfile);

			var employeeNames = string.Join(", ", duplicateChequesTemplates);
			return string.Format(validationMessage, employeeNames);
		}

		private string GetJobDoesNotExistErrorMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);

			return string.Format(Languages.SelectEditEmployeesPay_JobDoesNotExist, EmployeeNameFrom(employee));
		}

		private string GetJobIsAHeaderJobErrorMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);

			return string.Format(Languages.SelectEditEmployeesPay_JobIsAHeaderJob, EmployeeNameFrom(employee));
		}

		private string GetPayrollCategoryDoesNotExistErrorMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);
			// The category name comes from the second validation parameter and may be null when
			// the lookup fails.
			string payrollCategoryName = PayrollCategoryFrom(validationResult);
			return string.Format(Languages.SelectEditEmployeesPay_PayrollCategoryDoesNotExist, payrollCategoryName, EmployeeNameFrom(employee));
		}

		private string GetEmployeeDoesNotExistErrorMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);
			return string.Format(Languages.SelectEditEmployeesPay_EmployeeDoesNotExist, EmployeeNameFrom(employee));
		}

		/// <summary>
		/// The property name picks the text. CategoryId or Category uses the category text;
		/// anything else uses the unexpected-failure text with {property} replaced by the name.
		/// Both are formatted with the employee name and then the category name.
		/// </summary>
		private string GetForeignKeyValidationMessage(IUIValidationResult validationResult)
		{
			var employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			var employee = EmployeeFrom(employeePaymentTemplate);
			var categoryName = CategoryFrom(validationResult);
			var propertyName = GetPropertyName(validationResult);
			return string.Format(
				IsCategoryId(propertyName) ? Languages.SelectEditEmployeesPay_CategoryDoesNotExist
				: Languages.SelectEditEmployeesPay_UnexpectedFailure.Replace("{property}", propertyName),
				EmployeeNameFrom(employee),
				categoryName);
		}

		private static string GetPropertyName(IUIValidationResult validationResult)
		{
			return validationResult?.PropertyName;
		}

		private static bool IsCategoryId(string propertyName)
		{
			return propertyName == "CategoryId" || propertyName == "Category";
		}

		/// <summary>
		/// Last and first name are passed as separate format arguments rather than one combined
		/// name.
		/// </summary>
		private string GetCategoryNotSpecifiedMessage(IUIValidationResult validationResult)
		{
			var employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			var employee = EmployeeFrom(employeePaymentTemplate);
			return string.Format(Languages.SelectEditEmployeesPay_InvalidCategory, LastNameFrom(employee), FirstNameFrom(employee));
		}

		private string GetIncompleteTemplatesErrorMessage(IUIValidationResult validationResult)
		{
			var employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			var employee = EmployeeFrom(employeePaymentTemplate);
			// Falls back to Unknown when the payroll category cannot be found.
			return string.Format(Languages.SelectEditEmployeesPay_IncompleteTemplatesError, LastNameFrom(employee), FirstNameFrom(employee), PayrollCategoryFrom(validationResult) ?? "Unknown");
		}

		private string GetJobWarningMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);
			return string.Format(Languages.ProcessPay_NotAllJobsAssigned, EmployeeNameFrom(employee));
		}

		private static string GetNegativeAmountWarningMessage()
		{
			return Languages.Enum_ValidationCodes_EmployeePaymentTemplateLine_CommonRules_DecimalMinValue;
		}

		private string GetZeroPayAmountWarningMessage(IUIValidationResult validationResult)
		{
			IEmployeePaymentTemplate employeePaymentTemplate = EmployeePaymentTemplateFrom(validationResult);
			ICardLookup employee = EmployeeFrom(employeePaymentTemplate);
			return string.Format(Languages.SelectEditEmployeesPay_ZeroNetAmount, LastNameFrom(employee), FirstNameFrom(employee));
		}

		#endregion

		#region Extracting Error Parameters

		/// <summary>
		/// Only results whose UI object is a UIEmployeePaymentTemplate yield a template; summary
		/// rows and any other objects give null.
		/// </summary>
		private IEmployeePaymentTemplate EmployeePaymentTemplateFrom(IUIValidationResult validationResult)
		{
			if (validationResult == null) return null;
			if (validationResult.UIObject == null) return null;

			var uiEmployeePaymentTemplate = validationResult.UIObject as UIEmployeePaymentTemplate;
			if (uiEmployeePaymentTemplate != null)
			{
				return uiEmployeePaymentTemplate.BusinessObject;
			}

			return null;
		}

		/// <summary>
		/// Finds the employee's card in the cached lookup without refreshing it; the result is null
		/// when the cache is unavailable or no card has that id.
		/// </summary>
		private ICardLookup EmployeeFrom(
			IEmployeePaymentTemplate employeePaymentTemplate)
		{
			if (employeePaymentTemplate == null)
				return null;

			return !Context.TryGetLookupData(out IEnumerable<ICardLookup> cardsLookups)
				? default(ICardLookup)
				: cardsLookups
					.FirstOrDefault(e => e.Id == employeePaymentTemplate.EmployeeId);
		}

		/// <summary>
		/// Reads the category id from the second validation parameter and returns the category's
		/// name, or null when no category is found.
		/// </summary>
		private string CategoryFrom(IUIValidationResult validationResult)
		{
			if (validationResult == null) return null;
			int? id = ParseAsInteger(GetParameterFromValidationResult(validationResult, 1));
			ICategoryLookup category = GetCategory(id);
			return category != null
				? category.Name : null;
		}

		private string PayrollCategoryFrom(IUIValidationResult validationResult)
		{
			if (validationResult == null) return null;
			int? id = ParseAsInteger(GetParameterFromValidationResult(validationResult, 1));
			IPayrollCategoriesLookup employmentClassificationLookup = GetPayrollCategory(id);
			return employmentClassificationLookup != null
				? employmentClassificationLookup.Description : null;
		}

		/// <summary>
		/// Returns null for a negative index, a missing result or parameters, or an index past the
		/// end; for example, index 1 of a one-item array gives null.
		/// </summary>
		private object GetParameterFromValidationResult(IUIValidationResult validationResult, int index)
		{
			if (index < 0)
			{
				return null;
			}

			if (validationResult == null)
			{
				return null;
			}

			if (validationResult.Parameters == null)
			{
				return null;
			}

			if (validationResult.Parameters.Length <= index)
			{
				return null;
			}

			return validationResult.Parameters[index];
		}

		private IPayrollCategoriesLookup GetPayrollCategory(int? id)
		{
			return !id.HasValue
				? null
				: GetLookupValue<IPayrollCategoriesLookup>(id.Value);
		}

		private ICategoryLookup GetCategory(int? id)
		{
			return !id.HasValue ? null : GetLookupValue<ICategoryLookup>(id.Value);
		}

		/// <summary>
		/// Uses the cached lookup without refreshing; a missing cache or an unmatched id gives
		/// null.
		/// </summary>
		private T GetLookupValue<T>(int categoryId) where T : class, ILookupKey
		{
			return !Context.TryGetLookupData(out IEnumerable<T> lookups)
				? default(T)
				: lookups.FirstOrDefault(e => e.Id == categoryId);
		}

		/// <summary>
		/// Parses the parameter's string form, so the integer 12 and the text 12 both give 12,
		/// while 1.5 or other text gives null.
		/// </summary>
		private static int? ParseAsInteger(object parameter)
		{
			if (parameter == null) return null;
			return !int.TryParse(parameter.ToString(), out int id) ? null : new int?(id);
		}

		/// <summary>
		/// Keeps only Error severity, so warnings never block execution.
		/// </summary>
		private static IEnumerable<IValidationResult> ErrorsFrom(IEnumerable<IValidationResult> validationResults)
		{
			return validationResults.Where(validationResult => validationResult.Severity == Severity.Error);
		}

		/// <summary>
		/// Only individual cards have a first name; company cards and a null card give an empty
		/// string.
		/// </summary>
		private static string FirstNameFrom(
			ICardLookup cardLookup)
		{
			if (cardLookup == null)
				return string.Empty;

			return !cardLookup.IsIndividual ? string.Empty : cardLookup.Name2;
		}

		/// <summary>
		/// For company cards, the company name serves as the last name.
		/// </summary>
		private static string LastNameFrom(
			ICardLookup cardLookup)
		{
			if (cardLookup == null)
				return string.Empty;

			return !cardLookup.IsIndividual ? cardLookup.CompanyName : cardLookup.Name;
		}

		/// <summary>
		/// Uses a comma only when both parts are non-empty: last name L and first name F give L, F,
		/// while a company card gives just its name.
		/// </summary>
		private static string EmployeeNameFrom(
			ICardLookup cardLookup)
		{
			var lastName = LastNameFrom(cardLookup);
			var firstName = FirstNameFrom(cardLookup);
			return string.Format(lastName == string.Empty || firstName == string.Empty ? "{0}{1}" : "{0}, {1}", lastName, firstName);
		}

		#endregion
	}
}
