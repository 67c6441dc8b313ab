/*
 * Declares the recurring schedule form contract. Each option is a bool Get/Set method pair rather
 * than a property, and the counts are nullable ints. Validation runs on a whole entity or on one
 * named property. The frequency and alert lists pair each enum value with a display string for
 * binding.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
	public interface IRecurringTransactionScheduleControllerBase : IControllerBusinessObject
	{
		List<KeyValuePair<ScheduleFrequency, string>> GetFrequencyList();
        List<KeyValuePair<RecurringScheduleAlertOptions, string>> GetAlertOptionsList();

		/// <summary>
		/// The options below each have their own Get/Set pair. This contract does not say whether
		/// setting one clears another.
		/// </summary>
		bool GetContinueIndefinitely();
		void SetContinueIndefinitely(bool value);

		bool GetContinueUntilThisDate();
		void SetContinueUntilThisDate(bool value);

		bool GetPerformThisNoOfTimes();
		void SetPerformThisNoOfTimes(bool value);

		bool GetAutomaticallyRecordThisTransaction();
		void SetAutomaticallyRecordThisTransaction(bool value);

		bool GetRemindUserToRecordThisTransaction();
		void SetRemindUserToRecordThisTransaction(bool value);

        bool GetUseTheNextSequentialNumber();
        void SetUseTheNextSequentialNumber(bool value);

        bool GetUseCustomNumber();
        void SetUseCustomNumber(bool value);

		/// <summary>
		/// Nullable, so null can be set for a count.
		/// </summary>
		void SetTimes(int? value);
		void SetRemainingTimes(int? value);

        void ClearCheckCustomNumber();

        int? GetTimes();
		int? GetRemainingTimes();

		/// <summary>
		/// The second overload narrows validation to the named property.
		/// </summary>
		ValidationState Validate(IUIValidatable entity);
		ValidationState Validate(IUIValidatable entity, string propertyName);

		string GetTemplateEventIdLabel();
		DateTime? GetNextDueDate();
	}
}
