/*
 * Backs a to-do list of recurring transaction schedules that is loaded on a background worker from
 * the context's container object and shown as checkable items. The user's check marks survive a
 * data reset. The reset refills TransactionCheckStates from the checked items, the base reset
 * reloads the list, and the load-completed handler writes the saved states back onto items whose
 * Id still matches. Checked items can be turned into new events by looking up the item's action,
 * then that action's template, then handing the template to its service, chosen by template type.
 * When the context holds a transaction container, the checked schedule Ids and the chosen date are
 * copied into it for processing.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.UI;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Workspace;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class RecurringTransactionsListController :
        BaseControllerBusinessObject
        <
            IPresentationService,
            IScheduleList,
            UIRecurringScheduleItem
        >
    {
        /// <summary>
        /// Hides the base Context with an as-cast, which yields null rather than throwing when the
        /// base context is of another type.
        /// </summary>
        private new ToDoListContext Context
        {
            get { return base.Context as ToDoListContext; }
        }

        /// <summary>
        /// Subscribing here ties the check-state restore to every completed load, including the
        /// reload that follows OnResetData.
        /// </summary>
        public RecurringTransactionsListController()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += RecurringTransactionsListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
            IsResetData = true;
        }

        /// <summary>
        /// Runs after each load, so DataList already holds the fresh items that RestoreCheckStates
        /// matches by Id.
        /// </summary>
        void RecurringTransactionsListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            RestoreCheckStates();
        }
        
        protected override IEnumerable<IScheduleList> GetDataObjectList()
        {
            return Context.GetContainerObject().RecurringTransactions;
        }

        /// <summary>
        /// Order matters: states are captured from the current DataList before the base reset
        /// replaces it, and Clear first drops states from an earlier reset so Add in
        /// SaveCheckStates meets no old key. Example: items 4 and 9 checked and 7 not gives
        /// {4:true, 9:true}; after the reload, 4 and 9 are checked again and any new item keeps its
        /// loaded state.
        /// </summary>
        protected override void OnResetData(bool repopulateOnly)
        {
            TransactionCheckStates.Clear();
            SaveCheckStates();
            base.OnResetData(repopulateOnly);
        }

        #region services

        private ICreateFromTemplateActionService _actionService;

        /// <summary>
        /// Each service in this region is created through the context on first use and then reused
        /// for the lifetime of this controller.
        /// </summary>
        private ICreateFromTemplateActionService ActionService
        {
            get
            {
                return _actionService ??
                       (_actionService = Context.CreateService<ICreateFromTemplateActionService>(false));
            }
        }

        private ICashPaymentEventTemplateService _cashPaymentTemplateService;

        private ICashPaymentEventTemplateService CashPaymentTemplateService
            =>
                _cashPaymentTemplateService ??
                (_cashPaymentTemplateService = Context.CreateService<ICashPaymentEventTemplateService>(false));

        private ICashReceiptEventTemplateService _cashReceiptTemplateService;

        private ICashReceiptEventTemplateService CashReceiptTemplateService
            =>
                _cashReceiptTemplateService ??
                (_cashReceiptTemplateService = Context.CreateService<ICashReceiptEventTemplateService>(false));

        private IGeneralAccountingEventTemplateService _generalAccountingTemplateService;

        private IGeneralAccountingEventTemplateService GeneralAccountingTemplateService
            =>
                _generalAccountingTemplateService ??
                (_generalAccountingTemplateService =
                    Context.CreateService<IGeneralAccountingEventTemplateService>(false));

        private ITransferMoneyTemplateService _transferMoneyTemplateService;

        private ITransferMoneyTemplateService TransferMoneyTemplateService
            =>
                _transferMoneyTemplateService ??
                (_transferMoneyTemplateService = Context.CreateService<ITransferMoneyTemplateService>(false));

        private IScheduleService _scheduleService;

        private IScheduleService ScheduleService
        {
            get
            {
                return _scheduleService ?? (_scheduleService = Context.CreateService<IScheduleService>(false));
            }
        }
        #endregion
   
        /// <summary>
        /// Maps a schedule Id to its checked flag; because SaveCheckStates records only checked
        /// items, a filled map holds true values only.
        /// </summary>
        public Dictionary<int, bool> TransactionCheckStates { get; set; }
        public bool IsResetData { get; set; }

        /// <summary>
        /// Adds one entry per checked item; Dictionary.Add throws if an Id is already present, so
        /// callers clear the map first, as OnResetData does.
        /// </summary>
        public void SaveCheckStates()
        {
            foreach (var data in CheckedTransactions)
            {
               TransactionCheckStates.Add(data.Id,data.Checked); 
            }
        }

        /// <summary>
        /// Ids that are no longer in DataList are ignored, and items without an entry keep whatever
        /// Checked value the load gave them.
        /// </summary>
        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0)
            {
                return;
            }
            foreach (var item in TransactionCheckStates)
            {
                var transactionKey = item.Key;
                var uiRecurringScheduleItem = DataList.FirstOrDefault(x => x.Id == transactionKey);
                if (uiRecurringScheduleItem != null)
                {
                    uiRecurringScheduleItem.Checked = item.Value;
                }
            }
        }

        /// <summary>
        /// True only when preferences exist, category tracking is on and the missing-category
        /// action is Warn; any other RequireCategory value yields false.
        /// </summary>
        public bool CategoryAssignmentRequired
        {
            get
            {
                return (CompanyPreferences != null && (CompanyPreferences.TrackCategories &&
                                                       CompanyPreferences.RequireCategory ==
                                                       PreferencesUseCategoryTrackingAction.Warn));
            }
        }

        public bool JobAssignmentRequired
        {
            get { return CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned; }
        }

        /// <summary>
        /// Deferred query: each enumeration rescans DataList, so it reflects check changes made
        /// after it was obtained, and CheckedTransactionCount walks the whole list on every read.
        /// </summary>
        public IEnumerable<UIRecurringScheduleItem> CheckedTransactions
        {
            get { return DataList.Where(x => x.Checked); }
        }

        public int CheckedTransactionCount
        {
            get { return CheckedTransactions.Count(); }
        }

        public DateTime SelectedTransactionDate { get; set; }

        public IEnumerable<int> SuccessfullProcessedIds
        {
            get { return Context.ProcessedRecurringTransScheduleIds; }
        }

        /// <summary>
        /// Resolves the item's ActionId to an action, then the action's TemplateId to a cash
        /// payment template. A missing template raises CreateEventFromTemplateError before the
        /// service is asked to build the event. The three sibling creators follow the same chain,
        /// each with its own template service.
        /// </summary>
        public ICashPaymentEvent CreateCashPaymentEventFromTemplate(UIRecurringScheduleItem recurringScheduleItem)
        {
            var action = GetAction(recurringScheduleItem.ActionId);
            var template = GetCashPaymentTemplate(action.TemplateId);
            if (template == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CreateEventFromTemplateError);
            }
            return CashPaymentTemplateService.CreateEventFromTemplate(template);
        }

        public ICashReceiptEvent CreateCashReceiptEventFromTemplate(UIRecurringScheduleItem recurringScheduleItem)
        {
            var action = GetAction(recurringScheduleItem.ActionId);
            var template = GetCashReceiptTemplate(action.TemplateId);
            if (template == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CreateEventFromTemplateError);
            }
            return CashReceiptTemplateService.CreateEventFromTemplate(template);
        }

        public IGeneralAccountingEvent CreateGeneralAccountingEventFromTemplate(UIRecurringScheduleItem recurringScheduleItem)
        {
            var action = GetAction(recurringScheduleItem.ActionId);
            var template = GetGeneralAccountingTemplate(action.TemplateId);
            if (template == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CreateEventFromTemplateError);
            }
            return GeneralAccountingTemplateService.CreateEventFromTemplate(template);
        }

        public ITransferMoneyEvent CreateTransferMoneyEventFromTemplate(UIRecurringScheduleItem recurringScheduleItem)
        {
            var action = GetAction(recurringScheduleItem.ActionId); 
            var template = GetTransferMoneyTemplate(action.TemplateId);
            if (template == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CreateEventFromTemplateError);
            }
            var evt = TransferMoneyTemplateService.CreateEventFromTemplate(template);
            // A DateOccurred at or below DateTime.MinValue counts as unset, so the new transfer is
            // dated the client's today; a date that is already set is kept.
            if (evt.DateOccurred <= DateTime.MinValue)
            {
                evt.DateOccurred = DateUtility.TodayForClient();
            }
            return evt;
        }

        /// <summary>
        /// Routes by the item's template type to the matching creator; any template type outside
        /// these four raises ArgumentException.
        /// </summary>
        public IBusinessObject CreateEventFromTemplate(UIRecurringScheduleItem scheduleItem)
        {
            switch (scheduleItem.TemplateType)
            {
                case TemplateType.SpendMoney:
                    return CreateCashPaymentEventFromTemplate(scheduleItem);
                case TemplateType.ReceiveMoney:
                    return CreateCashReceiptEventFromTemplate(scheduleItem);
                case TemplateType.MakeGeneralJournalEntry:
                    return CreateGeneralAccountingEventFromTemplate(scheduleItem);
                case TemplateType.TransferMoney:
                    return CreateTransferMoneyEventFromTemplate(scheduleItem);
                default:
                    throw new ArgumentException("Unknown Template Type.");
            }
        }

        private ICreateFromTemplateAction GetAction(int actionId)
        {
            return ActionService.GetItemById(actionId);
        }

        private ICashPaymentEventTemplate GetCashPaymentTemplate(int templateId)
        {
            return CashPaymentTemplateService.GetItemById(templateId);
        }

        private ICashReceiptEventTemplate GetCashReceiptTemplate(int templateId)
        {
            return CashReceiptTemplateService.GetItemById(templateId);
        }

        private IGeneralAccountingEventTemplate GetGeneralAccountingTemplate(int templateId)
        {
            return GeneralAccountingTemplateService.GetItemById(templateId);
        }

        private ITransferMoneyEventTemplate GetTransferMoneyTemplate(int templateId)
        {
            return TransferMoneyTemplateService.GetItemById(templateId);
        }

        private void OnWarningsConfirmationRaised(WarningsConfirmationEventArgs warningsEventArgs)
        {
            InvokeOnSaveWarningsHandler(warningsEventArgs);
        }
        
        #region Create Data
        /// <summary>
        /// For any container type other than Transaction this returns before the base call, leaving
        /// the container untouched. Otherwise the container must implement IToDoListContainer, or
        /// the cast throws.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.ToDoContainerType != ToDoContainerType.Transaction)
            {
                return;
            }
            base.SetContainerWithObjectsToProcess(container, results);

            var toDoContainer = (IToDoListContainer)container;
            // ToList fixes the Ids that are checked at this moment, so later check changes do not
            // alter what is processed. Example: items 3 and 8 checked gives [3, 8], sent together
            // with SelectedTransactionDate.
            toDoContainer.RecurringTransactionScheduleIds =
                CheckedTransactions.Select(t => t.Id).ToList();

            toDoContainer.RecurringTransactionDate = SelectedTransactionDate;
        }
        #endregion
    }
}
