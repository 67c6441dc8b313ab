/*
 * Runs the close-payroll-year wizard. The wizard data is built once per session from the payroll
 * container: the proposed year is the one after the current year, and any saved pay run is
 * recorded. That data is kept in the session store so the controller can rebuild its wrapper from
 * it. Saving asks the context to close the year for the chosen new year. The controller also
 * passes changes to the new year on as NewYearChanged and warns when a pay run is active.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ClosePayrollYear
{
	using System;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Controllers.Payroll;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.ClosePayrollYear;
	using VALNEVIK.Huxley.UI.Resources;
	using VALNEVIK.Huxley.UI.Utilities;

	public class CloseAPayrollYearController : BaseControllerBusinessObject<ICloseAPayrollYear, UICloseAPayrollYear>
	{
		private readonly IMessageBoxAlert _messageBoxAlert;

		private UICloseAPayrollYear _wizardData;

		public event EventHandler NewYearChanged;

		/// <summary>
		/// The parameterless constructor uses the real message box; the other lets a caller supply
		/// its own alert.
		/// </summary>
		public CloseAPayrollYearController()
			: this(new MessageBoxAlert())
		{
		}

		public CloseAPayrollYearController(IMessageBoxAlert messageBoxAlert)
		{
			this._messageBoxAlert = messageBoxAlert;
		}

		public ICloseAPayrollYearContext Context
		{
			get
			{
				return base.Context as ICloseAPayrollYearContext; // Cache based context
			}
		}

		protected override void Cleanup()
		{
			// Subscribers are cleared before the base cleanup runs, so they are released along
			// with the controller.
			this.NewYearChanged = null;

			base.Cleanup();
		}

		public bool HasActivePayRun
		{
			get
			{
				return this.WizardData != null
					&& this.WizardData.BusinessObject.ActivePayRunId.HasValue;
			}
		}

		public UICloseAPayrollYear WizardData
		{
			get
			{
				// The session store is checked first, and the data is built from the container
				// only when the store holds nothing. If PayrollSettings is null, no wrapper is
				// made and null is stored. The field then stays null, so this getter returns null
				// and tries again on the next read.
				if (this._wizardData == null)
				{
					var obj = this.SessionStore.GetObject(StoreKeys.CloseAPayrollYearWizardData) as ICloseAPayrollYear;

					if (obj == null)
					{
						var container = this.Context.GetContainerObject();

						if (container.PayrollSettings != null)
						{
							// For a current year N the wizard proposes N+1. ActivePayRunId holds
							// the saved pay run id, if any, which HasActivePayRun checks.
							obj = new ICloseAPayrollYear
							{
								OldYear = container.PayrollSettings.CurrentYear,
								NewYear = container.PayrollSettings.CurrentYear + 1,
								ActivePayRunId = container.PayRunStatus.SavedPayRunDocumentId
							};

							this._wizardData = new UICloseAPayrollYear(obj);

							this.InvokeInjectDataRecord(this._wizardData);

							this._wizardData.UIPropertyChanged += this.WizardDataPropertyChanged;
						}

						// PayrollHistory is set only on this build path; it is true when the
						// container has events or registers.
						this.PayrollHistory = container.HasEvents || container.HasRegisters;
						this.SessionStore.SetObject(StoreKeys.CloseAPayrollYearWizardData, obj);
					}
					else
					{
						this._wizardData = new UICloseAPayrollYear(obj);
					}
				}

				return this._wizardData;
			}
		}

		public bool PayrollHistory
		{
			get;
			private set;
		}

		private void WizardDataPropertyChanged(object sender, UIPropertyChangedEventArgs e)
		{
			if (e.PropertyName == "NewYear"
				&& this.NewYearChanged != null)
			{
				this.NewYearChanged(this, EventArgs.Empty);
			}
		}

		public void ShowWarningMessageIfHasActivePayRun()
		{
			if (!this.HasActivePayRun)
			{
				return;
			}

			this._messageBoxAlert.Show(
				MessageBoxAlertType.Warning,
				Languages.ClosePayrollYear_ActivePayRunWarningMessage,
				Languages.ClosePayrollYear_ActivePayRunWarningMessage_Title);
		}

		protected override object SaveChangesPerformSave(object objectToSave)
		{
			// Only the chosen new year is passed; the passed object is ignored and success is
			// reported whenever wizard data exists.
			if (this.WizardData == null)
			{
				return false;
			}

			this.Context.CloseAPayrollYear(this.WizardData.NewYear);

			return true;
		}

		public void ReactivateProcessPayrollWindowIfIsOpen()
		{
			var payrollViewType = PayrollLaunchUtility.ProcessPayrollViewType;

			if (this.Presenter.HasFormsOpen(payrollViewType))
			{
				this.Presenter.ReactivateFirstFormOfType(payrollViewType, null);
			}
		}

		public void LaunchSuperRateChangeAssistant()
		{
			CommandCentre.SuperRateChangeAssistantUtility.LaunchSuperRateChangeAssistant(
				this.Presenter,
				this.Context);
		}
	}
}
