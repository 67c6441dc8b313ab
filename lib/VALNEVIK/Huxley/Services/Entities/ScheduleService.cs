using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.EventTemplates;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Recurring schedules: each has one action naming its template, of the record type its template
    /// type gives. Lists them, records their transactions through the service of each kind, moves
    /// them on when recorded or skipped, and deletes them with their action and template.
    /// </summary>
    public class ScheduleService : StoreService<IPeriodicSchedule, PeriodicSchedule>, IScheduleService, IPeriodicScheduleService
    {
        private static readonly Lazy<Type[]> ServiceTypes = new Lazy<Type[]>(() => typeof(ScheduleService).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(new[] { typeof(CompanyFileDatabase) }) != null)
            .ToArray());

        private static readonly Dictionary<TemplateType, Type> TemplateRecordTypes = new Dictionary<TemplateType, Type>
        {
            { TemplateType.SpendMoneyAccountTransaction, typeof(CashPaymentTemplate) },
            { TemplateType.ReceiveMoneyAccountTransaction, typeof(CashReceiptTemplate) },
            { TemplateType.JournalTransactionTransaction, typeof(GeneralJournalTemplate) },
            { TemplateType.TransferMoneyTransaction, typeof(TransferMoneyEventTemplate) },
            { TemplateType.SaleInvoiceSubTransaction, typeof(SaleEventTemplate) },
            { TemplateType.SaleOrderSubTransaction, typeof(SaleOrderTemplate) },
            { TemplateType.SaleQuoteSubTransaction, typeof(SaleQuoteTemplate) },
            { TemplateType.PurchaseBillSubTransaction, typeof(PurchaseEventTemplate) },
            { TemplateType.PurchaseOrderSubTransaction, typeof(PurchaseOrderTemplate) },
            { TemplateType.PurchaseQuoteSubTransaction, typeof(PurchaseQuoteTemplate) },
        };

        /// <summary>The odd action id (an ActionTemplateType value) of each kind of transaction recorded by itself.</summary>
        private static readonly Dictionary<TemplateType, int> CreateActionIds = new Dictionary<TemplateType, int>
        {
            { TemplateType.PurchaseBillSubTransaction, (int)ActionTemplateType.PurchaseBillTemplate },
            { TemplateType.PurchaseOrderSubTransaction, (int)ActionTemplateType.PurchaseOrderTemplate },
            { TemplateType.PurchaseQuoteSubTransaction, (int)ActionTemplateType.PurchaseQuoteTemplate },
            { TemplateType.SaleInvoiceSubTransaction, (int)ActionTemplateType.CreateSaleEventFromSaleEventTemplate },
            { TemplateType.SaleOrderSubTransaction, (int)ActionTemplateType.CreateSaleOrderFromSaleOrderTemplate },
            { TemplateType.SaleQuoteSubTransaction, (int)ActionTemplateType.CreateSaleQuoteFromSaleQuoteTemplate },
            { TemplateType.SpendMoneyAccountTransaction, 13 },
            { TemplateType.ReceiveMoneyAccountTransaction, 15 },
            { TemplateType.JournalTransactionTransaction, 17 },
            { TemplateType.TransferMoneyTransaction, 19 },
        };

        public ScheduleService(CompanyFileDatabase database) : base(database)
        {
        }

        internal const int NameMaxLength = 30;

        protected override IEnumerable<IValidationResult> Validate(IPeriodicSchedule item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "Enter a name for the recurring transaction.");
            }
            else if (item.Name.Length > NameMaxLength)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "The name can be at most " + NameMaxLength + " characters.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Name, item.Name, StringComparison.OrdinalIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "A recurring transaction of this name exists already.");
            }
        }

        /// <summary>A row for every schedule, of the template types asked for or of all.</summary>
        internal List<IScheduleList> GetScheduleList(params TemplateType[] templateTypes)
        {
            var actions = Database.Table<CreateFromTemplateAction>();
            return Records.Join(actions, s => s.Id, a => a.ScheduleId, (s, a) => (IScheduleList)new ScheduleList
                {
                    Id = s.Id,
                    Name = s.Name,
                    Type = s.IsAutomaticallyRecorded ? ScheduleType.PeriodicSchedule : ScheduleType.SubPeriodicSchedule,
                    ActionId = a.Id,
                    TemplateType = a.TemplateType,
                    Frequency = s.Frequency,
                    NextDueDate = s.NextDueDate,
                    LastPosted = s.LastPosted
                })
                .Where(r => templateTypes.Length == 0 || templateTypes.Contains(r.TemplateType))
                .ToList();
        }

        /// <summary>Records the schedule's transaction on the date, unless recording it raises warnings, which are given back.</summary>
        public IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate, out IEnumerable<IValidationResult> validationResults)
        {
            return Record(scheduleId, transactionDate, true, out validationResults);
        }

        public IEventCreatedFromTemplate PerformScheduleAction(int scheduleId, DateTime transactionDate)
        {
            IEnumerable<IValidationResult> validationResults;
            return Record(scheduleId, transactionDate, false, out validationResults);
        }

        /// <summary>An unsaved copy of the schedule, for another recurring transaction.</summary>
        public IPeriodicSchedule GetNewItem(IPeriodicSchedule template)
        {
            var copy = Database.Copy((PeriodicSchedule)template);
            copy.Id = 0;
            copy.LastPosted = null;
            copy.RemindOn = null;
            return copy;
        }

        /// <summary>The rules of a schedule's fields that screens show: the name's greatest length.</summary>
        public IEnumerable<IBusinessRuleDescriptor> GetValidationRules(Type objectType)
        {
            return new[]
            {
                new BusinessRuleDescriptor
                {
                    ObjectType = objectType,
                    PropertyName = nameof(ISchedule.Name),
                    RuleTag = "CommonBusinessRules.StringMaxLength",
                    Parameters = new[] { new KeyValuePair<string, string>("MaxLength", NameMaxLength.ToString()) }
                }
            };
        }

        /// <summary>
        /// Stores a copy of a recurring transaction: its action, its template (under the action's id
        /// when that is free) and its schedule, checked first so nothing is left half stored.
        /// </summary>
        internal int SaveCopy(IBusinessObject template, CreateFromTemplateAction action, PeriodicSchedule schedule)
        {
            var errors = Validate(schedule).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            action.Id = 0;
            action.ScheduleId = 0;
            action = (CreateFromTemplateAction)new CreateFromTemplateActionService(Database).InsertItem(action);
            var templates = (IList)typeof(CompanyFileDatabase).GetMethod(nameof(CompanyFileDatabase.Table)).MakeGenericMethod(template.GetType()).Invoke(Database, null);
            var ids = templates.OfType<IBusinessObject>().Select(t => t.Id).ToList();
            template.Id = ids.Contains(action.Id) ? ids.DefaultIfEmpty(0).Max() + 1 : action.Id;
            templates.Add(Database.Copy(template));
            schedule.Id = 0;
            var saved = InsertItem(schedule);
            var stored = Records.First(r => r.Id == saved.Id);
            var storedAction = Database.Table<CreateFromTemplateAction>().First(a => a.Id == action.Id);
            storedAction.ScheduleId = stored.Id;
            storedAction.TemplateId = template.Id;
            Database.Save();
            return stored.Id;
        }

        /// <summary>Skips the period now due: the next due date moves one period on and any put-off reminder goes.</summary>
        public void Reschedule(IPeriodicSchedule schedule)
        {
            var stored = Records.First(s => s.Id == schedule.Id);
            stored.NextDueDate = NextDate(stored.NextDueDate, stored.Frequency);
            stored.RemindOn = null;
            Database.Save();
        }

        /// <summary>Reminds of the schedule again on the date, leaving its due date as it is.</summary>
        internal void RemindOn(int scheduleId, DateTime remindOn)
        {
            Records.First(s => s.Id == scheduleId).RemindOn = remindOn;
            Database.Save();
        }

        /// <summary>The schedules that remind the user and whose reminder (or due date) has come.</summary>
        internal List<IScheduleList> GetDueReminders(DateTime today)
        {
            var reminding = Records.Where(s => !s.IsAutomaticallyRecorded && (s.RemindOn ?? s.NextDueDate).Date <= today.Date).Select(s => s.Id).ToList();
            return GetScheduleList().Where(r => reminding.Contains(r.Id)).ToList();
        }

        /// <summary>
        /// Makes the schedule's transaction from its template, dated as asked, and saves it through
        /// the service of its kind, so it is numbered, checked and posted like one entered by hand;
        /// then moves the schedule on. Warnings stop it only when asked.
        /// </summary>
        internal IEventCreatedFromTemplate Record(int scheduleId, DateTime date, bool stopOnWarnings, out IEnumerable<IValidationResult> validationResults)
        {
            var businessEvent = CreateEvent(scheduleId);
            Type kind, serviceType;
            var service = ServiceFor(businessEvent, out kind, out serviceType);
            if (service == null)
            {
                validationResults = new[] { CannotRecord };
                return null;
            }
            businessEvent.GetType().GetProperty("DateOccurred")?.SetValue(businessEvent, date);
            // A sale or purchase falls due by its terms from the date it is recorded on, as its screen dates it.
            if (businessEvent is Sale sale) sale.DueDate = new UI.Model.Facades.Cards.UICreditTerms(sale.CreditTerms).DueDate(date);
            if (businessEvent is Purchase purchase) purchase.DueDate = new UI.Model.Facades.Cards.UICreditTerms(purchase.CreditTerms).DueDate(date);
            validationResults = (service as IValidator)?.Validate(businessEvent, null).ToList() ?? new List<IValidationResult>();
            if (stopOnWarnings && validationResults.Any(r => r.Severity == Severity.Warning))
            {
                return null;
            }
            IBusinessObject saved;
            try
            {
                saved = (IBusinessObject)serviceType.GetMethod("InsertItem", new[] { kind }).Invoke(service, new object[] { businessEvent });
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
            int actionId;
            CreateActionIds.TryGetValue(Database.Table<CreateFromTemplateAction>().First(a => a.ScheduleId == scheduleId).TemplateType, out actionId);
            var alert = Records.First(s => s.Id == scheduleId).IsAutomaticallyRecorded ? RecurringScheduleAlertType.AutomaticallyRecordThisTransaction : RecurringScheduleAlertType.RemindUserToRecordTheTransaction;
            ScheduleRecorded(scheduleId, date);
            return new EventCreatedFromTemplate { ScheduleId = scheduleId, EventId = saved.Id, ActionType = (ActionTemplateType)actionId, Alert = (int)alert };
        }

        private static readonly IValidationResult CannotRecord = new ValidationResult(Severity.Error, "TemplateId", "This recurring transaction cannot be recorded here.");

        /// <summary>The service that stores transactions of the event's kind, with the kind and the service interface.</summary>
        private object ServiceFor(IBusinessObject businessEvent, out Type kind, out Type serviceType)
        {
            // An event is of several kinds (a bill is also a purchase); the kind is the one a service keeps.
            var kinds = businessEvent?.GetType().GetInterfaces().Where(i => typeof(IBusinessEventBase).IsAssignableFrom(i) && i != typeof(IBusinessEventBase)) ?? Enumerable.Empty<Type>();
            foreach (var candidate in kinds)
            {
                var candidateService = typeof(IBusinessObjectService<>).MakeGenericType(candidate);
                var serviceClass = ServiceTypes.Value.FirstOrDefault(candidateService.IsAssignableFrom);
                if (serviceClass != null)
                {
                    kind = candidate;
                    serviceType = candidateService;
                    return Activator.CreateInstance(serviceClass, Database);
                }
            }
            kind = null;
            serviceType = null;
            return null;
        }

        /// <summary>The schedule's action id: the odd id of its kind when it records by itself, the next even id when it reminds the user.</summary>
        private int ActionTypeId(PeriodicSchedule schedule)
        {
            var action = Database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.ScheduleId == schedule.Id);
            int actionId;
            return action != null && CreateActionIds.TryGetValue(action.TemplateType, out actionId) ? actionId + (schedule.IsAutomaticallyRecorded ? 0 : 1) : 0;
        }

        /// <summary>The schedules of those actions due by the date, earliest first.</summary>
        private List<PeriodicSchedule> DueSchedules(DateTime date, IList<int> actionTypes)
        {
            return Records.Where(s => s.NextDueDate.Date <= date.Date && actionTypes.Contains(ActionTypeId(s))).OrderBy(s => s.NextDueDate).ToList();
        }

        public int GetDueRecurringTransactionsCount(DateTime currentDate, int userId, IList<int> actionTypes)
        {
            return DueSchedules(currentDate, actionTypes).Count;
        }

        /// <summary>
        /// Checks the transactions of the schedules that record by themselves and are due by the
        /// date, dated when due, without recording them; true when nothing warns or fails.
        /// </summary>
        public bool ValidateScheduleActions(DateTime currentDate, out IList<IValidationResult> validationResults, int userId)
        {
            validationResults = new List<IValidationResult>();
            foreach (var schedule in Records.Where(s => s.IsAutomaticallyRecorded && s.NextDueDate.Date <= currentDate.Date).ToList())
            {
                var businessEvent = CreateEvent(schedule.Id);
                Type kind, serviceType;
                var service = ServiceFor(businessEvent, out kind, out serviceType);
                if (service == null)
                {
                    validationResults.Add(CannotRecord);
                    continue;
                }
                businessEvent.GetType().GetProperty("DateOccurred")?.SetValue(businessEvent, schedule.NextDueDate);
                foreach (var result in (service as IValidator)?.Validate(businessEvent, null) ?? Enumerable.Empty<IValidationResult>())
                {
                    if (result.Severity == Severity.Warning || result.Severity == Severity.Error)
                    {
                        validationResults.Add(result);
                    }
                }
            }
            return validationResults.Count == 0;
        }

        /// <summary>
        /// Records, each on its due date, up to batchCount of the transactions of those actions due
        /// by the date; one that cannot be recorded is counted as failed and stays due.
        /// </summary>
        public IEnumerable<IEventCreatedFromTemplate> PerformScheduleActions(DateTime currentDate, ref int recordedCount, ref int failCount, int userId, int batchCount, IList<int> actionTypes)
        {
            var created = new List<IEventCreatedFromTemplate>();
            foreach (var schedule in DueSchedules(currentDate, actionTypes).Take(batchCount))
            {
                IEnumerable<IValidationResult> results;
                IEventCreatedFromTemplate made;
                try
                {
                    made = Record(schedule.Id, schedule.NextDueDate, false, out results);
                }
                catch (HuxleyValidationException)
                {
                    made = null;
                }
                if (made == null)
                {
                    failCount++;
                    continue;
                }
                created.Add(made);
                recordedCount++;
            }
            return created;
        }

        /// <summary>What the schedules of the kinds will record in the date range, each time they fall due in it.</summary>
        internal decimal DueAmount(TemplateType[] templateTypes, DateTime from, DateTime to)
        {
            return DueDates(from, to).Where(d => templateTypes.Contains(d.Item2)).Sum(d => d.Item4);
        }

        /// <summary>Each time a schedule falls due in the date range: its name, kind, date and the amount its template records.</summary>
        internal List<Tuple<string, TemplateType, DateTime, decimal>> DueDates(DateTime from, DateTime to)
        {
            var dates = new List<Tuple<string, TemplateType, DateTime, decimal>>();
            foreach (var row in GetScheduleList())
            {
                var schedule = Records.First(s => s.Id == row.Id);
                var amount = TemplateAmount(GetTemplate(Database.Table<CreateFromTemplateAction>().First(a => a.Id == row.ActionId)));
                var times = schedule.RemainingTimes ?? int.MaxValue;
                for (var date = schedule.NextDueDate; date < to && times > 0 && !(schedule.EndDate < date); date = NextDate(date, schedule.Frequency), times--)
                {
                    if (date >= from)
                    {
                        dates.Add(Tuple.Create(schedule.Name, row.TemplateType, date, amount));
                    }
                }
            }
            return dates;
        }

        private static decimal TemplateAmount(IBusinessObject template)
        {
            switch (template)
            {
                case CashPaymentTemplate payment:
                    return payment.PaidAmount;
                case CashReceiptTemplate receipt:
                    return receipt.ReceivedAmount;
                case EventTemplate stored:
                    return (stored.Event as IAgedTransactionItem)?.Amount ?? 0;
                default:
                    return 0;
            }
        }

        /// <summary>The stored template an action records.</summary>
        internal IBusinessObject GetTemplate(ICreateFromTemplateAction action)
        {
            return TemplateTable(action.TemplateType).OfType<IBusinessObject>().FirstOrDefault(t => t.Id == action.TemplateId);
        }

        /// <summary>A new, unsaved transaction made from the template the schedule's action records.</summary>
        internal IBusinessObject CreateEvent(int scheduleId)
        {
            var action = Database.Table<CreateFromTemplateAction>().First(a => a.ScheduleId == scheduleId);
            var template = GetTemplate(action);
            if (template is IGeneralAccountingEventTemplate journal)
            {
                return new GeneralAccountingEventTemplateService(Database).CreateEventFromTemplate(journal);
            }
            if (template is ICashPaymentEventTemplate payment)
            {
                return new CashPaymentEventTemplateService(Database).CreateEventFromTemplate(payment);
            }
            if (template is ICashReceiptEventTemplate receipt)
            {
                return new CashReceiptEventTemplateService(Database).CreateEventFromTemplate(receipt);
            }
            var created = template == null ? null : Database.Copy(((EventTemplate)template).Event) as IBusinessObject;
            if (created != null)
            {
                created.Id = 0;
            }
            return created;
        }

        internal void DeleteSchedule(int scheduleId)
        {
            var actions = Database.Table<CreateFromTemplateAction>();
            foreach (var action in actions.Where(a => a.ScheduleId == scheduleId).ToList())
            {
                var templates = TemplateTable(action.TemplateType);
                var template = GetTemplate(action);
                if (template != null)
                {
                    templates.Remove(template);
                }
                actions.Remove(action);
            }
            var schedule = Records.FirstOrDefault(s => s.Id == scheduleId);
            if (schedule != null)
            {
                Records.Remove(schedule);
            }
            Database.Save();
        }

        /// <summary>
        /// Notes a recording on the date: the next due date moves one period past it, a count of
        /// remaining times goes down, and a schedule that has run out is deleted.
        /// </summary>
        internal void ScheduleRecorded(int scheduleId, DateTime date)
        {
            var schedule = Records.First(s => s.Id == scheduleId);
            schedule.LastPosted = date;
            schedule.RemindOn = null;
            schedule.NextDueDate = NextDate(schedule.NextDueDate > date ? schedule.NextDueDate : date, schedule.Frequency);
            if (schedule.RemainingTimes.HasValue)
            {
                schedule.RemainingTimes--;
            }
            if (schedule.RemainingTimes <= 0 || schedule.EndDate < schedule.NextDueDate)
            {
                DeleteSchedule(scheduleId);
                return;
            }
            Database.Save();
        }

        private static DateTime NextDate(DateTime date, ScheduleFrequency frequency)
        {
            switch (frequency)
            {
                case ScheduleFrequency.Daily:
                    return date.AddDays(1);
                case ScheduleFrequency.Weekly:
                    return date.AddDays(7);
                case ScheduleFrequency.Fortnightly:
                    return date.AddDays(14);
                case ScheduleFrequency.Quarterly:
                    return date.AddMonths(3);
                case ScheduleFrequency.Annually:
                    return date.AddYears(1);
                default:
                    return date.AddMonths(1);
            }
        }

        private IList TemplateTable(TemplateType templateType)
        {
            return (IList)typeof(CompanyFileDatabase).GetMethod(nameof(CompanyFileDatabase.Table)).MakeGenericMethod(TemplateRecordTypes[templateType]).Invoke(Database, null);
        }
    }
}
