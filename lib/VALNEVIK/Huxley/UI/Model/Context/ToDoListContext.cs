using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the to-do list: what is due is read from the file each time the container is
    /// asked for; saving records the recurring transactions ticked on the date chosen.
    /// </summary>
    public class ToDoListContext : ContainerProcessContext<IToDoListContainer>
    {
        private static readonly TemplateType[] TransactionTemplateTypes =
        {
            TemplateType.SpendMoneyAccountTransaction, TemplateType.ReceiveMoneyAccountTransaction,
            TemplateType.JournalTransactionTransaction, TemplateType.TransferMoneyTransaction
        };

        public ToDoListContext(IUIContext session) : base(session)
        {
        }

        public ToDoContainerType ToDoContainerType { get; set; }

        public IEnumerable<int> ProcessedRecurringTransScheduleIds { get; private set; } = new List<int>();

        /// <summary>Sales past their due date with money owing, and recurring transactions due by today.</summary>
        public new IToDoListContainer GetContainerObject()
        {
            var today = DateUtility.TodayForClient();
            var cards = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            Container = new ToDoListContainer
            {
                OpenSales = Database.FindAll<ISaleEvent>().OfType<IAgedTransactionItem>()
                    .Where(s => s.BalanceDue != 0 && s.DueDate.Date < today)
                    .OrderBy(s => s.DueDate)
                    .Select(s => (IOpenSaleList)new OpenSaleList
                    {
                        Id = s.RecordId,
                        CardId = s.CardId,
                        CardName = cards.ContainsKey(s.CardId) ? cards[s.CardId] : null,
                        InvoiceNumber = s.Number,
                        Date = s.Date,
                        DueDate = s.DueDate,
                        DaysOverdue = (today - s.DueDate.Date).Days,
                        BalanceDue = s.BalanceDue
                    })
                    .ToList(),
                RecurringTransactions = new ScheduleService(Database).GetScheduleList(TransactionTemplateTypes)
                    .Where(s => s.NextDueDate.Date <= today)
                    .OrderBy(s => s.NextDueDate)
                    .ToList()
            };
            return Container;
        }

        protected override object SaveContainer(IToDoListContainer container)
        {
            if (ToDoContainerType == ToDoContainerType.Transaction)
            {
                var recorded = new List<int>();
                foreach (var scheduleId in container.RecurringTransactionScheduleIds)
                {
                    Record(scheduleId, container.RecurringTransactionDate);
                    recorded.Add(scheduleId);
                }
                ProcessedRecurringTransScheduleIds = recorded;
            }
            return container;
        }

        /// <summary>
        /// Records the schedule's transaction on the date through the service of its kind, then
        /// moves the schedule on.
        /// </summary>
        private void Record(int scheduleId, DateTime date)
        {
            var schedules = new ScheduleService(Database);
            var businessEvent = schedules.CreateEvent(scheduleId);
            var kind = businessEvent?.GetType().GetInterfaces().FirstOrDefault(i => typeof(IBusinessEventBase).IsAssignableFrom(i) && i != typeof(IBusinessEventBase));
            var serviceType = kind == null ? null : typeof(IBusinessObjectService<>).MakeGenericType(kind);
            var service = serviceType == null ? null : typeof(UIContext).GetMethods().First(m => m.Name == nameof(CreateService) && m.GetParameters().Length == 0).MakeGenericMethod(serviceType).Invoke(this, null);
            if (service == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CreateEventFromTemplateError);
            }
            businessEvent.GetType().GetProperty("DateOccurred")?.SetValue(businessEvent, date);
            try
            {
                serviceType.GetMethod("InsertItem", new[] { kind }).Invoke(service, new object[] { businessEvent });
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
            schedules.ScheduleRecorded(scheduleId, date);
        }
    }
}
