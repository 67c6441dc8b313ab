using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.EventTemplates;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Recurring schedules: each has one action naming its template, of the record type its template
    /// type gives. Lists them, deletes them with their action and template, and moves one on when recorded.
    /// </summary>
    public class ScheduleService : StoreService<IPeriodicSchedule, PeriodicSchedule>, IScheduleService
    {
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

        public ScheduleService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IPeriodicSchedule item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Name), "Enter a name for the recurring transaction.");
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
                    Type = ScheduleType.PeriodicSchedule,
                    ActionId = a.Id,
                    TemplateType = a.TemplateType,
                    Frequency = s.Frequency,
                    NextDueDate = s.NextDueDate,
                    LastPosted = s.LastPosted
                })
                .Where(r => templateTypes.Length == 0 || templateTypes.Contains(r.TemplateType))
                .ToList();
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
