/*
 * Edits the company business calendar: standard days off, per-date day-off overrides and calendar
 * events. OnAfterDataRecordLoaded fills the record over a 36-month window, taking days from the
 * calendar-day service and events from the calendar-event service. SaveChangesPerformSave writes
 * the record's changes back through both services. After a successful save, the calendar cache is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Controllers;

namespace VALNEVIK.Huxley.UI.Controllers.Setup {
	public class BusinessCalendarController:VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerRootEntity<VALNEVIK.Huxley.API.Services.Entities.ICalendarDayService, VALNEVIK.Huxley.API.Entities.ICalendarDay, VALNEVIK.Huxley.UI.Model.Facades.Setup.UIBusinessCalendar> {
		/// <summary>
		/// The window starts in January of the year before the current fiscal year. It covers
		/// months 0 to 35 of that start, so fiscal year N spans January of N-1 through December of
		/// N+1.
		/// </summary>
		private const int NUMBER_OF_MONTHS_IN_ADVANCE = 36;

		protected override void OnAfterDataRecordLoaded(UIBusinessCalendar dataRecord)
		{
			base.OnAfterInitializedController();

			// Initialising is true for the whole load and set back to false at the end, so every
			// change below is made with the flag raised.
			dataRecord.Initialising = true;
			
			// A Default flag is the inverse of the company's business-day setting: true marks that
			// weekday as a standard day off.
			dataRecord.DefaultSunday = !this.CompanySettings.IsSundayBusinessDay;
			dataRecord.DefaultMonday = !this.CompanySettings.IsMondayBusinessDay;
			dataRecord.DefaultTuesday = !this.CompanySettings.IsTuesdayBusinessDay;
			dataRecord.DefaultWednesday = !this.CompanySettings.IsWednesdayBusinessDay;
			dataRecord.DefaultThursday = !this.CompanySettings.IsThursdayBusinessDay;
			dataRecord.DefaultFriday = !this.CompanySettings.IsFridayBusinessDay;
			dataRecord.DefaultSaturday = !this.CompanySettings.IsSaturdayBusinessDay;
			
			DateTime startAt = new DateTime(this.Context.AccountingProperties.CurrentFiscalYear - 1, 1, 1);
			var daysOff = this.ObjectService.GetCalendarDaysByMonth(startAt).ToList();
			
			for (int months = 1; months < NUMBER_OF_MONTHS_IN_ADVANCE; months++)
			{
				// Union drops repeated days when merging each month's results. Month 0 was loaded
				// just above, so the loop starts at 1.
				daysOff = daysOff.Union(this.ObjectService.GetCalendarDaysByMonth(startAt.AddMonths(months))).ToList();
			}
			// Non-working days are selected first. Working days are then removed, so a date that
			// comes back with both states ends up unselected.
			dataRecord.DatesSelected.AddRange(daysOff.FindAll(s => !s.IsWorkingDay).Select(t => t.CalendarDate));
			
			foreach (var day in daysOff.FindAll(s => s.IsWorkingDay).Select(t => t.CalendarDate))
			{
				dataRecord.DatesSelected.Remove(day);
			}
			
			var calendarEvents = CalendarEventService.GetCalendarEventsByMonth(startAt);
			dataRecord.InsertCalendarEvents(calendarEvents);
			// Events load month by month over the same window, with month 0 done before the loop.
			for (int months = 1; months < NUMBER_OF_MONTHS_IN_ADVANCE; months++)
			{
				calendarEvents = CalendarEventService.GetCalendarEventsByMonth(startAt.AddMonths(months));
				dataRecord.InsertCalendarEvents(calendarEvents);
			}
			
			
			dataRecord.Initialising = false;
			
				
		}

		private ICalendarEventService CalendarEventService
		{
			get
			{
				// A new service instance is requested from the context on every access.
				return this.Context.CreateService<ICalendarEventService>();
			}
		}

		
		#region Implementation of abstract members
		
		protected override object SaveChangesPerformSave(object objectToSave) {
			
			// Events whose content was cleared are deleted by id before the changed events are
			// updated.
			this.CalendarEventService.DeleteItems(this.DataRecord.GetChangedToEmptyCalendarEvents()
				.Select(a => a.Id).ToList());

			// Standard weekday changes and the dates customised as working days go to the service
			// in a single call.
			this.ObjectService.UpdateDaysOff(this.DataRecord.GetChangedStandardDays(), this.DataRecord.GetCustomisedWorkingDays());
			this.CalendarEventService.UpdateCalendarEvents(this.DataRecord.GetChangedCalendarEvents());

			return DataRecord;
			
		}

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Clearing the Calendar cache set makes later calendar reads fetch the saved data, not
            // the cached copy.
            Context.ClearCache(SetType.Calendar);
        }
		#endregion
		
	}
}
