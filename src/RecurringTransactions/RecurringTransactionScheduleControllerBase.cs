using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.Base;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// This controller contains the base implementation for recurring transaction correlator.
    /// </summary>
    /// <typeparam name="TIEntityToTemplate">IEntity from which we are creating the template</typeparam>
    /// <typeparam name="TITemplate">ITemplate which we are creating from Entity</typeparam>
    /// <typeparam name="TITemplateService">ITemplateAction to be used with the Template being created</typeparam>
    /// <typeparam name="TICreateAction">ICreateAction to be used to create automatic transactions</typeparam>
    /// <typeparam name="TICreateActionService">CreateActionService to be used to create automatic transactions</typeparam>
    /// <typeparam name="TIPromptUserToCreateAction">IPromptUserToCreateAction to be used to create transaction by prompting user</typeparam>
    /// <typeparam name="TIPromptUserToCreateActionService">PromptUserToCreateAction to be used to create transaction by prompting user</typeparam>
    /// <typeparam name="TUIRecurringTransactionSchedule">UIRecurringTransactionSchedule to be injected</typeparam>
    /// <typeparam name="TUICreateAction">UI Wrapper Of Create Action</typeparam>
    /// <typeparam name="TUIPromptUserToCreateAction">UI Wrapper Of Prompt User To Create Action</typeparam>
    public abstract class RecurringTransactionScheduleControllerBase<TIEntityToTemplate, TITemplate, TITemplateService, TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUIRecurringTransactionSchedule, TUICreateAction, TUIPromptUserToCreateAction> :
        BaseControllerBusinessObject<
            IService,
            IUIRecurringTransactionScheduleBase,
            TUIRecurringTransactionSchedule
        >,
        IRecurringTransactionScheduleControllerBase
        where TIEntityToTemplate : class, IAggregateRoot
        where TITemplate : class, IAggregateRoot
        where TITemplateService : class, IBusinessObjectService<TITemplate>
        where TICreateAction : class, ICreateFromTemplateAction
        where TICreateActionService : class, IActionServiceBase<TICreateAction>
        where TIPromptUserToCreateAction : class, ICreateFromTemplateAction
        where TIPromptUserToCreateActionService : class, IActionServiceBase<TIPromptUserToCreateAction>
        where TUIRecurringTransactionSchedule : UIRecurringTransactionScheduleBase<TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUICreateAction, TUIPromptUserToCreateAction>
        where TUICreateAction : UICreateEventFromTemplateAction<TICreateAction, TICreateActionService>, new()
        where TUIPromptUserToCreateAction : UIPromptUserToCreateEventFromTemplateAction<TIPromptUserToCreateAction, TIPromptUserToCreateActionService>, new()
    {
        #region Private/Protected Members

        protected int ParameterEditScheduleId;
        protected object ParameterSender;
        protected string ParameterTransactionName;
        protected TIEntityToTemplate ParameterNewEntityToTemplate;
        protected bool? ParameterIsCollected;

        /// <summary>
        /// Overrideable method to create template
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        protected abstract TITemplate CreateTemplateFromEvent(TIEntityToTemplate ent);

        /// <summary>
        /// Overrideable method to get the save changes value of the template
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        protected abstract bool? GetTemplateSaveChanges(TITemplate t);

        /// <summary>
        /// Overrideable method to set the save changes value of the template
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        protected abstract void SetTemplateSaveChanges(TITemplate t, bool? value);

        public abstract string GetTemplateEventIdLabel();

        private RecurringTransactionScheduleContext Context
        {
            get
            {
                return base.Context as RecurringTransactionScheduleContext;
            }
        }

        /// <summary>
        /// Returns Create Action Service 
        /// </summary>
        private TICreateActionService CreateActionService
        {
            get
            {
                return Context.CreateService<TICreateActionService>(false);
            }
        }

        private TIPromptUserToCreateActionService PromptUserToCreateActionService
        {
            get
            {
                return Context.CreateService<TIPromptUserToCreateActionService>(false);
            }
        }

        private IPeriodicScheduleService PeriodicScheduleService
        {
            get
            {
                return Context.CreateService<IPeriodicScheduleService>(false);
            }
        }

        private ISubPeriodicScheduleService SubPeriodicScheduleService
        {
            get
            {
                return Context.CreateService<ISubPeriodicScheduleService>(false);
            }
        }

        protected TITemplateService TemplateService
        {
            get
            {
                return Context.CreateService<TITemplateService>(false);
            }
        }

        #endregion

        #region Overrides

        protected override void OnAfterInitializedController()
        {
            try
            {
                //attach the entity type to the context so we can retrieve it
                //in the UI Object constructure.
                Context.EntityType = EntInfo.EntityType;

                switch (EntInfo.Mode)
                {
                    case EditMode.New:
                        //keeping this out of context as this may not be relevant
                        //in the future and we will have to separate IObjectService and IController.
                        ParameterSender = EntInfo.EntityType;
                        // The New mode expects Parameters as an object array of at least three
                        // items: name (string), entity to template, and nullable IsCollected. A
                        // wrong type or a shorter array ends in the generic exception below.
                        ParameterTransactionName = (string)((object[])EntInfo.Parameters)[0];
                        ParameterNewEntityToTemplate = (TIEntityToTemplate)((object[])EntInfo.Parameters)[1];
                        ParameterIsCollected = (bool?)((object[])EntInfo.Parameters)[2];
                        break;

                    case EditMode.Edit:
                        // Edit mode needs only the name at index 0; the schedule itself is found
                        // by EntInfo.Id, which must unbox to int. ParameterNewEntityToTemplate and
                        // ParameterIsCollected stay at their defaults here.
                        ParameterEditScheduleId = (int)EntInfo.Id;
                        ParameterSender = EntInfo.EntityType;
                        ParameterTransactionName = (string)((object[])EntInfo.Parameters)[0];
                        break;

                    default:
                        // This message is lost, because the catch below replaces every exception,
                        // including this one, with the parameters message.
                        throw new Exception("RecurringTransactionScheduleController expected to be used in either EditMode.New or EditMode.Edit mode.");
                }
            }
            catch (Exception)
            {
                throw new Exception("EntInfo.Parameters not being provided as expected.");
            }

            // process and sanitize ParameterTransactionName
            if (ParameterTransactionName != null)
            {
                // The name is flattened to one line and cut to at most 30 characters; for example,
                // a 45-character name keeps its first 30, and a 12-character name is left as is. A
                // null name is left null.
                ParameterTransactionName = ParameterTransactionName.Replace(Environment.NewLine, " ");
                ParameterTransactionName = ParameterTransactionName.Substring(0, Math.Min(ParameterTransactionName.Length, 30));
            }
        }

        public List<KeyValuePair<ScheduleFrequency, string>> GetFrequencyList()
        {
            List<KeyValuePair<ScheduleFrequency, string>> frequencies = new List<KeyValuePair<ScheduleFrequency, string>>();
            // One entry per enum member in declaration order, paired with text localised for the
            // product profile; the list is rebuilt on every call.
            foreach (ScheduleFrequency frequency in Enum.GetValues(typeof(ScheduleFrequency)))
            {
                frequencies.Add(new KeyValuePair<ScheduleFrequency, string>(frequency, frequency.GetLocalisedText(ProductProfile)));
            }
            return frequencies;
        }

        public List<KeyValuePair<RecurringScheduleAlertOptions, string>> GetAlertOptionsList()
        {
            List<KeyValuePair<RecurringScheduleAlertOptions, string>> alertOptions =
                new List<KeyValuePair<RecurringScheduleAlertOptions, string>>();
            foreach (RecurringScheduleAlertOptions alertOption in Enum.GetValues(typeof(RecurringScheduleAlertOptions)))
            {
                alertOptions.Add(new KeyValuePair<RecurringScheduleAlertOptions, string>(alertOption,
                    alertOption.GetLocalisedText(ProductProfile)));
            }
            return alertOptions;
        }

        #endregion

        #region Javascript Methods

        /// <summary>
        /// Sets the value of RemainingTimes.
        /// </summary>
        /// <param name="value">The value to set on RemainingTimes</param>
        public void SetRemainingTimes(int? value)
        {
            DataRecord.RemainingTimes = value;
        }

        /// <summary>
        /// Clears the check number. This allows the next generated number to be used.
        /// </summary>
        public void ClearCheckCustomNumber()
        {
            // An empty custom number, rather than null, is what lets the next generated number be
            // used.
            DataRecord.CheckCustomNumber = string.Empty;
        }

        #endregion

        #region IRecurringTransactionScheduleControllerBase implementation

        protected override IService ObjectService
        {
            // This controller has no object service of its own; the service-backed members below
            // use services created through the context.
            get { return null; }
        }

        /// <summary>
        /// Returns the next due date of the schedule when the data record is available.
        /// </summary>
        /// <returns>The next due date of a loaded schedule otherwise null if data record is unavailable.</returns>
        public DateTime? GetNextDueDate()
        {
            // When no record is loaded, the result is null instead of an access to DataRecord.
            return IsDataRecordLoaded ? DataRecord.NextDueDate : (DateTime?)null;
        }

        protected override void OnAfterDataRecordCreated(TUIRecurringTransactionSchedule dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            // The base method runs first; a null record leaves nothing to set up.
            if (dataRecord == null)
                return;

            // we need to do this because whatever IRecurringTransactionScheduleContainer<TIEntityToTemplate, TITemplate, TICreateAction, TIPromptUserToCreateAction> with its concrete type is used to create an object
            // has to match with what the UI Object expected in the first place.
            // So we are just creating an instance that will be filled up with appropriate values before its passed back to the client to process.
            IRecurringTransactionScheduleContainerBase emptyContainer = Context.GetNewContainerObject();
            // The empty container must be injected before any property below is set, since those
            // setters write through to the injected business object.
            dataRecord.InjectBusinessObject(emptyContainer);

            // Defaults for a new schedule: monthly, due today on the client's date, repeating with
            // no end, reminding the current user, with the default message and the next sequential
            // cheque number.
            dataRecord.Name = ParameterTransactionName;
            dataRecord.Frequency = ScheduleFrequency.Monthly;
            dataRecord.NextDueDate = DateUtility.TodayForClient();
            dataRecord.Recurrence = RepetitionType.ContinueIndefinitely;
            dataRecord.RecurringScheduleAlertType = RecurringScheduleAlertType.RemindUserToRecordTheTransaction;
            dataRecord.RecurringScheduleAlertOptions = RecurringScheduleAlertOptions.UseTheDefaultShareMessage;
            dataRecord.CheckIdGeneratorSource = RecurringScheduleCheckIdGeneratorSource.UseTheNextSequentialNumber;
            dataRecord.NotifyUser = Context.CurrentUser;
            dataRecord.RemindUser = Context.CurrentUser;

        }

        protected override void OnAfterDataRecordLoaded(TUIRecurringTransactionSchedule dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            if (dataRecord == null)
                return;

            IRecurringTransactionScheduleContainerBase container = Context.GetContainerObject(ParameterEditScheduleId);
            // A loaded schedule is either periodic or sub-periodic; the periodic one wins when
            // both are set. If neither is set, the edit cannot continue and ScheduleNotFound is
            // raised before anything is injected into the record.
            IPeriodicSchedule schedule = container.PeriodicSchedule ?? container.SubPeriodicSchedule;

            if (schedule == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ScheduleNotFound);
            }

            // this doesn't happen in the constructor/factory creation point because we need to somehow inject the selected RecurringTransactionSchedule (via it's ID passed from the 
            // client) for it to be operational.
            dataRecord.InjectBusinessObject(container);

            if (dataRecord != null)
            {
                // if remind user is null then default it to the current user
                // if notify user is null then default it to the current user
                dataRecord.RemindUser = dataRecord.RemindUser ?? Context.CurrentUser;
                dataRecord.NotifyUser = dataRecord.NotifyUser ?? Context.CurrentUser;
            }

            // Only the generic container carries SaveMyChanges; any other container returns from
            // GetContainerObject without it, so the record keeps its own value.
            var containerWithSave = container as IRecurringTransactionScheduleContainer<TIEntityToTemplate, TITemplate, TICreateAction, TIPromptUserToCreateAction>;
            if (containerWithSave != null)
            {
                dataRecord.SaveMyChanges = containerWithSave.SaveMyChanges;
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var recurringTransactionScheduleContainer = container as IRecurringTransactionScheduleContainer<TIEntityToTemplate, TITemplate, TICreateAction, TIPromptUserToCreateAction>;

            // Only the generic container with matching type arguments is filled; any other
            // container is left as the base set it.
            if (recurringTransactionScheduleContainer == null)
            {
                return;
            }

            // When the record reports it cannot be saved, nothing is copied and no local
            // validation results are added.
            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            // For an edit this is null, since the entity is only supplied in New mode.
            recurringTransactionScheduleContainer.Entity = ParameterNewEntityToTemplate;

            // Each action and schedule is copied only when its UI wrapper exists, so a missing
            // wrapper leaves the container's value untouched instead of clearing it.
            if (DataRecord.UICreateFromTemplateAction != null)
            {
                recurringTransactionScheduleContainer.CreateAction = DataRecord.UICreateFromTemplateAction.BusinessObject;
            }

            if (DataRecord.UIPromptUserToCreateFromTemplateAction != null)
            {
                recurringTransactionScheduleContainer.PromptUserToCreateAction = DataRecord.UIPromptUserToCreateFromTemplateAction.BusinessObject;
            }

            if (DataRecord.UIPeriodicSchedule != null)
            {
                recurringTransactionScheduleContainer.PeriodicSchedule = DataRecord.UIPeriodicSchedule.BusinessObject;
            }

            if (DataRecord.UISubPeriodicSchedule != null)
            {
                recurringTransactionScheduleContainer.SubPeriodicSchedule = DataRecord.UISubPeriodicSchedule.BusinessObject;
            }

            recurringTransactionScheduleContainer.IsPeriodicSchedule = DataRecord.IsPeriodicSchedule();
            // This is 0 for a new schedule, since the id is only set in Edit mode.
            recurringTransactionScheduleContainer.ScheduleId = ParameterEditScheduleId;
            recurringTransactionScheduleContainer.TemplateId = DataRecord.TemplateId;
            recurringTransactionScheduleContainer.IsAutomaticallyRecorded = DataRecord.IsAutomaticallyRecorded();
            recurringTransactionScheduleContainer.SaveMyChanges = DataRecord.SaveMyChanges;
            // IsNew follows the edit mode, not the schedule id.
            recurringTransactionScheduleContainer.IsNew = EntInfo.Mode == EditMode.New;
            recurringTransactionScheduleContainer.IsCollected = ParameterIsCollected;

            // A direct cast throws when the record does not implement the interface, so the null
            // check only guards a null DataRecord.
            var validatableLocals = (IUIValidatableLocal)DataRecord;
            if (validatableLocals != null)
            {
                results.AddRange(validatableLocals.ValidationResultsLocal());
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // reset the IsDirty flag so that it doesn't prompt the user to save again if switching away again.
            // no need to reset it if processing container fails as it will still prompt.
            DataRecord.ResetIsDirty();
        }

        #region Template methods

        /// <summary>
        /// Overrideable function called while saving the template
        /// </summary>
        /// <param name="t"></param>
        protected virtual void OnBeforeSaveTemplate(TITemplate t)
        {
        }

        /// <summary>
        /// Gets the value of ContinueIndefinitely. We're using custom logic
        /// to determine the value of these types, because the way WebViews
        /// post back all IDL Interfaces.
        /// </summary>
        public bool GetContinueIndefinitely()
        {
            return DataRecord.Recurrence == RepetitionType.ContinueIndefinitely;
        }

        /// <summary>
        /// Sets the value of the ContinueIndefinitely
        /// </summary>
        /// <param name="value">The value to set on the DataRecord.ContinueIndefinitely</param>
        public void SetContinueIndefinitely(bool value)
        {
            // These setters act only on true and only when the value differs. False never clears
            // the choice; another option's setter replaces it, so the repetition options stay
            // mutually exclusive.
            if (value && (DataRecord.Recurrence != RepetitionType.ContinueIndefinitely))
            {
                // It's not possible to set only one of the values of, and have its
                // co-responding properties update.
                DataRecord.Recurrence = RepetitionType.ContinueIndefinitely;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of ContinueUntilThisDate 
        /// </summary>
        public bool GetContinueUntilThisDate()
        {
            return DataRecord.Recurrence == RepetitionType.ContinueUntilThisDate;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when ContinueUntilThisDate is toggled.
        /// Description: Set the value of ContinueUntilThisDate explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetContinueUntilThisDate(bool value)
        {
            // Same rule as above: true selects this repetition type, false does nothing, and an
            // equal value is not written again.
            if (value && (DataRecord.Recurrence != RepetitionType.ContinueUntilThisDate))
            {
                DataRecord.Recurrence = RepetitionType.ContinueUntilThisDate;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of PerformThisNoOfTimes
        /// </summary>
        public bool GetPerformThisNoOfTimes()
        {
            return DataRecord.Recurrence == RepetitionType.PerformThisNoOfTimes;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when PerformThisNoOfTimes is toggled.
        /// Description: Set the value of PerformThisNoOfTimes explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetPerformThisNoOfTimes(bool value)
        {
            if (value && (DataRecord.Recurrence != RepetitionType.PerformThisNoOfTimes))
            {
                DataRecord.Recurrence = RepetitionType.PerformThisNoOfTimes;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of AutomaticallyRecordThisTransaction 
        /// </summary>
        public bool GetAutomaticallyRecordThisTransaction()
        {
            return DataRecord.RecurringScheduleAlertType == RecurringScheduleAlertType.AutomaticallyRecordThisTransaction;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when AutomaticallyRecordThisTransaction is toggled.
        /// Description: Set the value of AutomaticallyRecordThisTransaction explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetAutomaticallyRecordThisTransaction(bool value)
        {
            // The alert-type setters follow the same rule: selecting one option replaces the
            // other, and false is ignored.
            if (value && (DataRecord.RecurringScheduleAlertType != RecurringScheduleAlertType.AutomaticallyRecordThisTransaction))
            {
                DataRecord.RecurringScheduleAlertType = RecurringScheduleAlertType.AutomaticallyRecordThisTransaction;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of RemindUserToRecordThisTransaction 
        /// </summary>
        public bool GetRemindUserToRecordThisTransaction()
        {
            return DataRecord.RecurringScheduleAlertType == RecurringScheduleAlertType.RemindUserToRecordTheTransaction;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when RemindUserToRecordThisTransaction is toggled.
        /// Description: Set the value of RemindUserToRecordThisTransaction explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetRemindUserToRecordThisTransaction(bool value)
        {
            if (value && (DataRecord.RecurringScheduleAlertType != RecurringScheduleAlertType.RemindUserToRecordTheTransaction))
            {
                DataRecord.RecurringScheduleAlertType = RecurringScheduleAlertType.RemindUserToRecordTheTransaction;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of UseTheNextSequentialNumber 
        /// </summary>
        public bool GetUseTheNextSequentialNumber()
        {
            return DataRecord.CheckIdGeneratorSource == RecurringScheduleCheckIdGeneratorSource.UseTheNextSequentialNumber;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when UseTheNextSequentialNumber is toggled.
        /// Description: Set the value of UseTheNextSequentialNumber explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetUseTheNextSequentialNumber(bool value)
        {
            // The cheque-number source setters follow the same rule; an unchanged source is not
            // written again.
            if (value && (DataRecord.CheckIdGeneratorSource != RecurringScheduleCheckIdGeneratorSource.UseTheNextSequentialNumber))
            {
                DataRecord.CheckIdGeneratorSource = RecurringScheduleCheckIdGeneratorSource.UseTheNextSequentialNumber;
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: N/A
        /// When to Call:
        /// Description: Returns a boolean value indicating the value of UseCustomNumber 
        /// </summary>
        public bool GetUseCustomNumber()
        {
            return DataRecord.CheckIdGeneratorSource == RecurringScheduleCheckIdGeneratorSource.UseTheCustomNumber;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: True, False
        /// When to Call: to be called when save changes to the underlying object when UseCustomNumber is toggled.
        /// Description: Set the value of UseCustomNumber explicity as not all attributes are both setter and getter and can accessed from the UI.
        /// When performing a setter check if it already has the value that's being setted before performing the set operation. This is a workaround for the refresh behaviour.
        /// </summary>
        public void SetUseCustomNumber(bool value)
        {
            if (value && (DataRecord.CheckIdGeneratorSource != RecurringScheduleCheckIdGeneratorSource.UseTheCustomNumber))
            {
                DataRecord.CheckIdGeneratorSource = RecurringScheduleCheckIdGeneratorSource.UseTheCustomNumber;
            }
        }

        /// <summary>
        /// Sets the value of times
        /// </summary>
        /// <param name="value">The value to set</param>
        public void SetTimes(int? value)
        {
            DataRecord.Times = value;
        }

        private void OnWarningsConfirmationRaised(WarningsConfirmationEventArgs wcea)
        {
            // The handler is only invoked when there is at least one warning; null args or an
            // empty list do nothing.
            if (wcea != null && wcea.Warnings.Count() > 0)
            {
                InvokeOnSaveWarningsHandler(wcea);
            }
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: n/a
        /// When to Call: When we need to get value out of the data record
        /// Description: Get value from data record
        /// </summary>
        public int? GetTimes()
        {
            return DataRecord.Times;
        }

        /// <summary>
        /// Requested by: UI
        /// Valid Values: n/a
        /// When to Call: When we need to get value out of the data record
        /// Description: Get value from data record
        /// </summary>
        public int? GetRemainingTimes()
        {
            return DataRecord.RemainingTimes;
        }

        #endregion

        #endregion

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // Base pre-save validation results are kept except those whose secondary code is 4511,
            // which this schedule screen always drops. Codes 4414 are dropped as well unless the
            // schedule records automatically, so those results only reach the caller for automatic
            // recording.
            var preSaveResults = base.SaveChangesPreValidateObjectsToSave(uiObjects).Where(x => (int)x.SecondaryCode != 4511);

            if (!DataRecord.IsAutomaticallyRecorded())
            {
                preSaveResults = preSaveResults.Where(x => (int)x.SecondaryCode != 4414);
            }

            return preSaveResults;
        }
    }
}
