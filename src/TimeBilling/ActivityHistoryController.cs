/*
 * Serves the activity history tab by choosing which fiscal year's task register the activity
 * facade shows. The caller assigns Activity, then calls InitializeYearRegistersList. That method
 * reuses the register already held for the year or builds one from the container, then marks it as
 * the history year.
 */
using VALNEVIK.Huxley.API.Entities.Base;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
	public class ActivityHistoryController : BaseControllerRootEntity
		<
		IIntTimeBillingTaskRegistersService,
		ITimeBillingTaskRegisters,
		Model.Facades.TimeBilling.UITimeBillingTaskRegisters
		>
	{
		private UIActivity _activity;
	    private TimeBillingTaskRegisterYearIndex _yearIndex = TimeBillingTaskRegisterYearIndex.Current;

		/// <summary>
		/// Must be set before InitializeYearRegistersList, which reads its register list.
		/// </summary>
		public UIActivity Activity
		{
			get { return _activity; }
			set { _activity = value; }
		}

		public TimeBillingTaskRegisterYearIndex YearIndex
		{
			get { return _yearIndex; }
			set
			{
				_yearIndex = value;
				// Every assignment reloads data, even if the value does not change.
				ResetData();
			}
		}

		#region Initialization

		public void InitializeYearRegistersList(TimeBillingTaskRegisterYearIndex yearIndex)
		{
			// Nothing happens unless the context is an ActivityDetailContext.
			var container = Context as ActivityDetailContext;
			if (container != null)
			{
				var timeBillingTaskRegisterService = container.GetContainerObject();
				// The target year is the current fiscal year offset by the enum's integer value.
				var year = Context.AccountingProperties.CurrentFiscalYear + (int)yearIndex;
				UITimeBillingTaskRegisters timeBillingTaskRegister = null;
				//Use the record if the year already exists
				foreach (var tbrList in Activity.TimeBillingTaskRegistersList)
				{
					if (tbrList.Year == year)
					{
						timeBillingTaskRegister = tbrList;
						break;
					}
				}

				//If the record year still not created.
				if (timeBillingTaskRegister == null)
				{
					// Any index other than Current is built from the previous year's registers.
					if (yearIndex == TimeBillingTaskRegisterYearIndex.Current)
					{
						timeBillingTaskRegister =
							Activity.ConstructTimeBillingTaskRegisters(
							timeBillingTaskRegisterService.CurrentYearTimeBillingTaskRegisters);
					}
					else
					{
						timeBillingTaskRegister =
							Activity.ConstructTimeBillingTaskRegisters(
							timeBillingTaskRegisterService.PreviousYearTimeBillingTaskRegisters);
					}
					// Adding the new register means a later call for the same year finds it
					// instead of building another.
					Activity.TimeBillingTaskRegistersList.Add(timeBillingTaskRegister);
				}
				Activity.SetHistoryYear(year, timeBillingTaskRegister);
			}
		}

		#endregion
	}
}
