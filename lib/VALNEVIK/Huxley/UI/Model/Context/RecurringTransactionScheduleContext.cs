/*
 * Builds, loads and saves recurring transactions for ten kinds of transaction, each tied through
 * Kinds to a template type, a template service interface and a container class. The screen sets
 * EntityType, then asks for a new container or loads one by schedule id, and either way the result
 * is kept in Container. Saving a new one validates the schedule, then inserts the action, the
 * template and the schedule in that order, and finally points the action at the schedule and the
 * template. Saving a stored one updates the schedule, the action and the template's SaveChanges
 * flag. Template services are found and called by reflection, because each kind has its own
 * service interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of a recurring schedule screen: a new recurring transaction is saved as its
    /// action, a template made from the transaction under the action's id, and its schedule.
    /// </summary>
    public class RecurringTransactionScheduleContext : ContainerProcessContext<IRecurringTransactionScheduleContainerBase>
    {
        /// <summary>
        /// Keyed by entity interface. Item1 is the template type stored on the action, Item2 is the
        /// template service interface, and Item3 is the container class to create. Loading and
        /// saving find a kind by Item1 with First, which throws InvalidOperationException when an
        /// action's template type is not listed.
        /// </summary>
        private static readonly Dictionary<Type, Tuple<TemplateType, Type, Type>> Kinds = new Dictionary<Type, Tuple<TemplateType, Type, Type>>
        {
            { typeof(IGeneralAccountingEvent), Tuple.Create(TemplateType.JournalTransactionTransaction, typeof(IGeneralAccountingEventTemplateService), typeof(RecurringTransactionScheduleContainer<IGeneralAccountingEvent, IGeneralAccountingEventTemplate, ICreateGeneralAccountingEventFromTemplateAction, IPromptUserToCreateGeneralAccountingEventFromTemplateAction>)) },
            { typeof(ICashPaymentEvent), Tuple.Create(TemplateType.SpendMoneyAccountTransaction, typeof(ICashPaymentEventTemplateService), typeof(RecurringTransactionScheduleContainer<ICashPaymentEvent, ICashPaymentEventTemplate, ICreateCashPaymentEventFromTemplateAction, IPromptUserToCreateCashPaymentEventFromTemplateAction>)) },
            { typeof(ICashReceiptEvent), Tuple.Create(TemplateType.ReceiveMoneyAccountTransaction, typeof(ICashReceiptEventTemplateService), typeof(RecurringTransactionScheduleContainer<ICashReceiptEvent, ICashReceiptEventTemplate, ICreateCashReceiptEventFromTemplateAction, IPromptUserToCreateCashReceiptEventFromTemplateAction>)) },
            { typeof(ISaleEvent), Tuple.Create(TemplateType.SaleInvoiceSubTransaction, typeof(ISaleEventTemplateService), typeof(RecurringTransactionScheduleContainer<ISaleEvent, ISaleEventTemplate, ICreateSaleEventFromTemplateAction, IPromptUserToCreateSaleEventFromTemplateAction>)) },
            { typeof(IPurchaseEvent), Tuple.Create(TemplateType.PurchaseBillSubTransaction, typeof(IPurchaseEventTemplateService), typeof(RecurringTransactionScheduleContainer<IPurchaseEvent, IPurchaseEventTemplate, ICreatePurchaseEventFromTemplateAction, IPromptUserToCreatePurchaseEventFromTemplateAction>)) },
            { typeof(ISaleOrder), Tuple.Create(TemplateType.SaleOrderSubTransaction, typeof(ISaleOrderTemplateService), typeof(RecurringTransactionScheduleContainer<ISaleOrder, ISaleOrderTemplate, ICreateSaleOrderFromTemplateAction, IPromptUserToCreateSaleOrderFromTemplateAction>)) },
            { typeof(ISaleQuote), Tuple.Create(TemplateType.SaleQuoteSubTransaction, typeof(ISaleQuoteTemplateService), typeof(RecurringTransactionScheduleContainer<ISaleQuote, ISaleQuoteTemplate, ICreateSaleQuoteFromTemplateAction, IPromptUserToCreateSaleQuoteFromTemplateAction>)) },
            { typeof(IPurchaseOrder), Tuple.Create(TemplateType.PurchaseOrderSubTransaction, typeof(IPurchaseOrderTemplateService), typeof(RecurringTransactionScheduleContainer<IPurchaseOrder, IPurchaseOrderTemplate, ICreatePurchaseOrderFromTemplateAction, IPromptUserToCreatePurchaseOrderFromTemplateAction>)) },
            { typeof(IPurchaseQuote), Tuple.Create(TemplateType.PurchaseQuoteSubTransaction, typeof(IPurchaseQuoteTemplateService), typeof(RecurringTransactionScheduleContainer<IPurchaseQuote, IPurchaseQuoteTemplate, ICreatePurchaseQuoteFromTemplateAction, IPromptUserToCreatePurchaseQuoteFromTemplateAction>)) },
            { typeof(ITransferMoneyEvent), Tuple.Create(TemplateType.TransferMoneyTransaction, typeof(ITransferMoneyTemplateService), typeof(RecurringTransactionScheduleContainer<ITransferMoneyEvent, ITransferMoneyEventTemplate, ICreateTransferMoneyFromTemplateAction, IPromptUserToCreateTransferMoneyFromTemplateAction>)) },
        };

        public RecurringTransactionScheduleContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The kind of transaction the screen schedules, as its entity interface.</summary>
        public Type EntityType { get; set; }

        /// <summary>
        /// Id of the schedule saved last. It is set on both the insert and the update path of
        /// SaveContainer, and stays zero until a save.
        /// </summary>
        public int LastSavedScheduleId { get; private set; }

        /// <summary>A new recurring transaction of the screen's kind, due monthly from today.</summary>
        public IRecurringTransactionScheduleContainerBase GetNewContainerObject()
        {
            // Throws KeyNotFoundException when EntityType is not one of the Kinds keys, so
            // EntityType must be set first.
            var kind = Kinds[EntityType];
            var action = new CreateFromTemplateAction { TemplateType = kind.Item1 };
            // The action carries only its template type until saving. NextDueDate comes from
            // DateUtility.TodayForClient, and the schedule has no id yet.
            Container = NewContainer(kind, action, new PeriodicSchedule { Frequency = ScheduleFrequency.Monthly, NextDueDate = DateUtility.TodayForClient() });
            // IsNew sends SaveContainer down the insert path.
            Container.IsNew = true;
            return Container;
        }

        /// <summary>The stored recurring transaction of the schedule.</summary>
        public IRecurringTransactionScheduleContainerBase GetContainerObject(int scheduleId)
        {
            // Schedule and action are joined by the action's ScheduleId, which SaveContainer sets
            // after inserting the schedule.
            var schedule = Database.Copy(Database.Table<PeriodicSchedule>().FirstOrDefault(s => s.Id == scheduleId));
            var action = Database.Copy(Database.Table<CreateFromTemplateAction>().FirstOrDefault(a => a.ScheduleId == scheduleId));
            // When either row is missing, the screen gets a blank container of its own EntityType
            // kind with no schedule, so IsAutomaticallyRecorded is false; IsNew is left unset and
            // ScheduleId stays at its default.
            if (schedule == null || action == null)
            {
                Container = NewContainer(Kinds[EntityType], new CreateFromTemplateAction(), null);
                return Container;
            }
            // The kind comes from the stored action's template type rather than from EntityType,
            // so a stored schedule opens with its own container class whatever the screen set.
            Container = NewContainer(Kinds.Values.First(k => k.Item1 == action.TemplateType), action, schedule);
            // ScheduleId and TemplateId let SaveContainer update the same rows later.
            Container.ScheduleId = schedule.Id;
            Container.TemplateId = action.TemplateId;
            return Container;
        }

        protected override object SaveContainer(IRecurringTransactionScheduleContainerBase container)
        {
            // The container holds the schedule twice. An automatically recorded transaction
            // prefers PeriodicSchedule and one recorded by prompt prefers SubPeriodicSchedule,
            // each falling back to the other when null; the chosen one then gets the flag so the
            // stored row matches the screen.
            var schedule = (PeriodicSchedule)(container.IsAutomaticallyRecorded ? container.PeriodicSchedule ?? container.SubPeriodicSchedule : container.SubPeriodicSchedule ?? container.PeriodicSchedule);
            schedule.IsAutomaticallyRecorded = container.IsAutomaticallyRecorded;
            var action = (CreateFromTemplateAction)container.Action;
            var schedules = new ScheduleService(Database);
            var actions = new CreateFromTemplateActionService(Database);
            var kind = Kinds.Values.First(k => k.Item1 == action.TemplateType);
            // Calls the parameterless generic CreateService on this context with the kind's
            // service interface, because that interface is only known at run time.
            var templates = typeof(VALNEVIK.Huxley.UI.Model.Facades.Common.UIContext).GetMethods().First(m => m.Name == nameof(CreateService) && m.GetParameters().Length == 0).MakeGenericMethod(kind.Item2).Invoke(this, null);
            // The update path writes the schedule, the action and the template flag without the
            // validation the insert path runs.
            if (!container.IsNew)
            {
                // The stored id from loading is put on the schedule so that UpdateItem targets
                // that row.
                schedule.Id = container.ScheduleId;
                schedules.UpdateItem(schedule);
                actions.UpdateItem(action);
                // On update, only the template's SaveChanges flag follows the screen; the template
                // is not rebuilt from container.Entity.
                UpdateTemplate(templates, kind.Item2, action.TemplateId, container);
                LastSavedScheduleId = schedule.Id;
                return schedule;
            }

            // Only Error results stop the save, and warnings are dropped. The throw comes before
            // any insert, so nothing is written.
            var errors = ((IValidator)schedules).Validate(schedule, null).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            // CreateTemplateFromEvent is looked for on each base interface of the service and then
            // on the service interface itself. GetMethod on an interface does not return methods
            // declared on its base interfaces.
            var template = (IBusinessEventTemplate)kind.Item2.GetInterfaces().Concat(new[] { kind.Item2 }).Select(i => i.GetMethod("CreateTemplateFromEvent")).First(m => m != null).Invoke(templates, new[] { container.Entity });
            // The action is inserted first because its generated id becomes the template's id.
            action = (CreateFromTemplateAction)actions.InsertItem(action);
            template.Id = action.Id;
            template.SaveChanges = container.SaveMyChanges;
            // A null IsCollected is stored as false.
            template.IsCollected = container.IsCollected ?? false;
            try
            {
                template = (IBusinessEventTemplate)FindMethod(kind.Item2, "InsertItem", 1).Invoke(templates, new object[] { template });
            }
            catch (System.Reflection.TargetInvocationException exception)
            {
                // Reflection wraps any exception from the service in TargetInvocationException.
                // The inserted action is deleted so that no action is left without its template,
                // and the inner exception is rethrown with its own stack trace.
                actions.DeleteItem(action.Id);
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
            // The schedule is inserted only after the template succeeded, so a failed template
            // leaves no schedule behind. The action is then updated to point at both.
            schedule = (PeriodicSchedule)schedules.InsertItem(schedule);
            action.ScheduleId = schedule.Id;
            action.TemplateId = template.Id;
            actions.UpdateItem(action);
            LastSavedScheduleId = schedule.Id;
            return schedule;
        }

        /// <summary>
        /// Creates the kind's container class and gives the same action object to both action
        /// properties and the same schedule to both schedule properties, so the screen edits one
        /// action and one schedule whichever view it uses. A null schedule means the transaction is
        /// not automatically recorded.
        /// </summary>
        private static IRecurringTransactionScheduleContainerBase NewContainer(Tuple<TemplateType, Type, Type> kind, CreateFromTemplateAction action, PeriodicSchedule schedule)
        {
            var container = Activator.CreateInstance(kind.Item3);
            kind.Item3.GetProperty("CreateAction").SetValue(container, action);
            kind.Item3.GetProperty("PromptUserToCreateAction").SetValue(container, action);
            var result = (IRecurringTransactionScheduleContainerBase)container;
            result.IsAutomaticallyRecorded = schedule?.IsAutomaticallyRecorded ?? false;
            result.PeriodicSchedule = schedule;
            result.SubPeriodicSchedule = schedule;
            return result;
        }

        /// <summary>Keeps whether changes made when recording from the template are saved back to it.</summary>
        private static void UpdateTemplate(object templates, Type serviceType, int templateId, IRecurringTransactionScheduleContainerBase container)
        {
            // A template that no longer exists is skipped without error, and the schedule and
            // action updates already made stay.
            var template = (IBusinessEventTemplate)FindMethod(serviceType, "GetItemById", 1).Invoke(templates, new object[] { templateId });
            if (template == null)
            {
                return;
            }
            template.SaveChanges = container.SaveMyChanges;
            FindMethod(serviceType, "UpdateItem", 1).Invoke(templates, new object[] { template });
        }

        /// <summary>
        /// Searches the service's base interfaces as well as the service itself, since GetMethods
        /// on an interface leaves out inherited members. It takes the first method with that name
        /// and parameter count whose parameters are all passed by value, so GetItemById(int) wins
        /// over an overload with an out or ref parameter. parameterCount must be at least one
        /// because the first parameter is read, and it throws InvalidOperationException when
        /// nothing matches.
        /// </summary>
        private static System.Reflection.MethodInfo FindMethod(Type serviceType, string name, int parameterCount)
        {
            return serviceType.GetInterfaces().Concat(new[] { serviceType }).SelectMany(i => i.GetMethods()).First(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.GetParameters()[0].IsOut && m.GetParameters().All(p => !p.ParameterType.IsByRef));
        }
    }
}
