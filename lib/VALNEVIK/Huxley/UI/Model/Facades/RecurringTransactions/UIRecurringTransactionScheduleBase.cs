/*
 * Edits a recurring transaction's schedule through an injected container while acting as its own
 * business object. InjectBusinessObject must come first: it picks the container's periodic
 * schedule, or its sub-periodic one, and derives the recurrence mode and a remembered count from
 * it. Most setters then write into that schedule or the container's action and raise a change
 * notification. The alert type decides which action facade and which schedule facade are exposed,
 * and each is built fresh on every read.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>
    /// A recurring transaction's schedule on the schedule screen, over the container the screen
    /// saves: its name and frequency, how long it goes on, whether it records by itself or reminds,
    /// and how it is numbered.
    /// </summary>
    public class UIRecurringTransactionScheduleBase<TCreateAction, TCreateActionService, TPromptUserToCreateAction, TPromptUserToCreateActionService, TUICreateAction, TUIPromptUserToCreateAction>
        : UIObject<IUIRecurringTransactionScheduleBase>, IUIRecurringTransactionScheduleBase
        where TCreateAction : class, ICreateFromTemplateAction
        where TCreateActionService : class, IActionServiceBase<TCreateAction>
        where TPromptUserToCreateAction : class, ICreateFromTemplateAction
        where TPromptUserToCreateActionService : class, IActionServiceBase<TPromptUserToCreateAction>
        where TUICreateAction : UICreateEventFromTemplateAction<TCreateAction, TCreateActionService>, new()
        where TUIPromptUserToCreateAction : UIPromptUserToCreateEventFromTemplateAction<TPromptUserToCreateAction, TPromptUserToCreateActionService>, new()
    {
        /// <summary>
        /// Null until injected. Until then CanPerformSave is false and the getters fall back to
        /// defaults, while the setters need it to be set.
        /// </summary>
        private IRecurringTransactionScheduleContainerBase _container;
        private IPeriodicSchedule _schedule;
        private RepetitionType _recurrence;
        /// <summary>
        /// The count the user entered. It is kept even while the mode is not by count, so it can be
        /// restored to the schedule when that mode returns.
        /// </summary>
        private int? _times;

        public UIRecurringTransactionScheduleBase()
        {
            // The facade is its own business object; the data lives in the container and the
            // schedule.
            BusinessObject = this;
        }

        public override bool CanPerformSave => _container != null;

        public void InjectBusinessObject(IRecurringTransactionScheduleContainerBase container)
        {
            _container = container;
            _schedule = container.PeriodicSchedule ?? container.SubPeriodicSchedule;
            _times = _schedule?.RemainingTimes;
            // Example: no end date and 5 remaining gives PerformThisNoOfTimes with Times 5. An end
            // date takes precedence over a count, and neither gives ContinueIndefinitely.
            _recurrence = _schedule?.EndDate != null ? RepetitionType.ContinueUntilThisDate : _times != null ? RepetitionType.PerformThisNoOfTimes : RepetitionType.ContinueIndefinitely;
        }

        public string Name
        {
            get { return _schedule?.Name; }
            set { _schedule.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public ScheduleFrequency Frequency
        {
            get { return _schedule?.Frequency ?? ScheduleFrequency.Monthly; }
            set { _schedule.Frequency = value; OnPropertyChanged(nameof(Frequency)); }
        }

        public DateTime NextDueDate
        {
            get { return _schedule?.NextDueDate ?? DateTime.MinValue; }
            set { _schedule.NextDueDate = value; OnPropertyChanged(nameof(NextDueDate)); }
        }

        /// <summary>The last date of a schedule that continues until a date.</summary>
        public DateTime? EndDate
        {
            get { return _schedule?.EndDate; }
            // The date is stored only in the until-a-date mode and is cleared otherwise, so
            // Recurrence must be set before the date.
            set { _schedule.EndDate = _recurrence == RepetitionType.ContinueUntilThisDate ? value : null; OnPropertyChanged(nameof(EndDate)); }
        }

        public RepetitionType Recurrence
        {
            get { return _recurrence; }
            set
            {
                _recurrence = value;
                // Leaving the until-a-date mode drops the end date; entering it keeps whatever
                // date the schedule already holds.
                if (value != RepetitionType.ContinueUntilThisDate)
                {
                    _schedule.EndDate = null;
                }
                // Example: with Times 5, switching to indefinite sets RemainingTimes to null while
                // _times stays 5; switching back to by-count makes it 5 again.
                _schedule.RemainingTimes = value == RepetitionType.PerformThisNoOfTimes ? _times : null;
                OnPropertyChanged(nameof(Recurrence));
            }
        }

        /// <summary>How many times a schedule that runs a number of times runs.</summary>
        public int? Times
        {
            get { return _times; }
            set
            {
                _times = value;
                // In the other modes the count is only remembered, not written to the schedule.
                if (_recurrence == RepetitionType.PerformThisNoOfTimes)
                {
                    _schedule.RemainingTimes = value;
                }
                OnPropertyChanged(nameof(Times));
            }
        }

        public int? RemainingTimes
        {
            get { return _schedule?.RemainingTimes; }
            // Writes the schedule directly, bypassing Times and the recurrence mode.
            set { _schedule.RemainingTimes = value; OnPropertyChanged(nameof(RemainingTimes)); }
        }

        public RecurringScheduleAlertType RecurringScheduleAlertType
        {
            // Without a container this reads as a reminder.
            get { return _container != null && _container.IsAutomaticallyRecorded ? RecurringScheduleAlertType.AutomaticallyRecordThisTransaction : RecurringScheduleAlertType.RemindUserToRecordTheTransaction; }
            // Needs an injected container. This flag also switches which action facade and which
            // schedule facade are exposed.
            set { _container.IsAutomaticallyRecorded = value == RecurringScheduleAlertType.AutomaticallyRecordThisTransaction; OnPropertyChanged(nameof(RecurringScheduleAlertType)); }
        }

        public RecurringScheduleAlertOptions RecurringScheduleAlertOptions { get; set; }

        public RecurringScheduleCheckIdGeneratorSource CheckIdGeneratorSource
        {
            // Custom numbering is used only when the action exists and its flag is true; otherwise
            // numbering is sequential.
            get { return _container?.Action?.UseCustomNumber == true ? RecurringScheduleCheckIdGeneratorSource.UseTheCustomNumber : RecurringScheduleCheckIdGeneratorSource.UseTheNextSequentialNumber; }
            // Needs both a container and its action.
            set { _container.Action.UseCustomNumber = value == RecurringScheduleCheckIdGeneratorSource.UseTheCustomNumber; OnPropertyChanged(nameof(CheckIdGeneratorSource)); }
        }

        public string CheckCustomNumber
        {
            get { return _container?.Action?.CustomNumber; }
            set { _container.Action.CustomNumber = value; OnPropertyChanged(nameof(CheckCustomNumber)); }
        }

        /// <summary>Who is told of the transaction when it is recorded by itself; the company's schedules are kept for all users.</summary>
        public IUser NotifyUser { get; set; }

        /// <summary>Who is reminded to record the transaction; the company's schedules are kept for all users.</summary>
        public IUser RemindUser { get; set; }

        public bool? SaveMyChanges
        {
            get { return _container?.SaveMyChanges; }
            set { _container.SaveMyChanges = value; OnPropertyChanged(nameof(SaveMyChanges)); }
        }

        /// <summary>
        /// Zero when no container is injected.
        /// </summary>
        public int TemplateId => _container?.TemplateId ?? 0;

        /// <summary>
        /// Builds a new facade on every read and gives it the container's action, which must be a
        /// TCreateAction or the cast throws. The value is null when the transaction only reminds.
        /// </summary>
        public TUICreateAction UICreateFromTemplateAction => IsAutomaticallyRecorded() ? Wrap(new TUICreateAction(), a => a.InjectBusinessObject((TCreateAction)_container.Action)) : null;

        /// <summary>
        /// The mirror of the create action: a new prompt facade when the transaction reminds, and
        /// null when it records by itself. The action must be a TPromptUserToCreateAction.
        /// </summary>
        public TUIPromptUserToCreateAction UIPromptUserToCreateFromTemplateAction => IsAutomaticallyRecorded() ? null : Wrap(new TUIPromptUserToCreateAction(), a => a.InjectBusinessObject((TPromptUserToCreateAction)_container.Action));

        /// <summary>
        /// Each read wraps the same schedule in a new facade. Which facade is chosen depends on the
        /// alert type, not on which schedule the container held.
        /// </summary>
        public UIPeriodicSchedule UIPeriodicSchedule => IsPeriodicSchedule() ? new UIPeriodicSchedule(_schedule) : null;

        /// <summary>
        /// When the transaction reminds, the schedule must be an ISubPeriodicSchedule or the cast
        /// throws.
        /// </summary>
        public UISubPeriodicSchedule UISubPeriodicSchedule => IsPeriodicSchedule() ? null : new UISubPeriodicSchedule((ISubPeriodicSchedule)_schedule);

        public bool IsAutomaticallyRecorded()
        {
            return RecurringScheduleAlertType == RecurringScheduleAlertType.AutomaticallyRecordThisTransaction;
        }

        /// <summary>A schedule that records by itself is periodic; one that reminds is sub-periodic.</summary>
        public bool IsPeriodicSchedule()
        {
            return IsAutomaticallyRecorded();
        }

        /// <summary>
        /// Runs the injection on the new facade and returns it, so construction and injection fit
        /// in one expression.
        /// </summary>
        private static T Wrap<T>(T facade, Action<T> inject)
        {
            inject(facade);
            return facade;
        }
    }
}
