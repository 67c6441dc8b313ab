/*
 * Builds a copy of an existing recurring transaction. In New mode it reads the schedule list entry
 * passed as the first parameter, then loads that entry's schedule, its create-from-template action
 * and the action's template. It duplicates each through its service and injects the copies into
 * the data record, appending a copy label to the name. The maximum name length comes from the
 * schedule's StringMaxLength validation rule and is respected both by the first labelling and by
 * later SetDefaultName calls. On save the copies go into an ICreateCopyContainer, either once or
 * once per selected card with card-specific names. OnAfterInitializedController must run before
 * OnAfterDataRecordCreated, because the latter reads ParameterRecurringTransaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Resources.RuleDescriptors;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.ContainerManager;
using VALNEVIK.Huxley.UI.Controllers.Facade;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities.Reflection;

namespace VALNEVIK.Huxley.UI.Controllers.RecurringTransactions
{
    /// <summary>
    /// Generic over the template, its service, the two action kinds with their services, and the UI
    /// record. GetDuplicateItem is the only abstract member, so a subclass supplies just the
    /// template duplication.
    /// </summary>
    public abstract class CreateCopyControllerBase<TITemplate, TITemplateService, TICreateAction, TICreateActionService, TIPromptUserToCreateAction, TIPromptUserToCreateActionService, TUICreateCopyBase>
        : BaseControllerBusinessObject<IService, IUICreateCopyBase, TUICreateCopyBase>, ICreateCopyControllerBase
        where TITemplate : class, IAggregateRoot
        where TITemplateService : class, IBusinessObjectService<TITemplate> 
        where TICreateAction : class, ICreateFromTemplateAction
        where TICreateActionService : class, IActionServiceBase<TICreateAction>
        where TIPromptUserToCreateAction : class, ICreateFromTemplateAction
        where TIPromptUserToCreateActionService : class, IActionServiceBase<TIPromptUserToCreateAction>
        where TUICreateCopyBase : class,IUICreateCopyBase, IUIObject<IUICreateCopyBase>
    {
        #region Private Props

        /// <summary>
        /// Stays null unless OnAfterDataRecordCreated finds a StringMaxLength rule; while it is
        /// null, GetDefaultNameLength uses 30.
        /// </summary>
        private int? _propertyNameMaxLength; 
        /// <summary>
        /// Holds the name without the copy label, so SetDefaultName can rebuild the name from it
        /// without stacking labels. It stays null when the copies were not injected, and
        /// SetDefaultName then does nothing.
        /// </summary>
        private string _originalName;

        /// <summary>
        /// Each read calls Context.CreateService again; this and the other service properties cache
        /// nothing.
        /// </summary>
        private TICreateActionService CreateActionService
        {
            get { return Context.CreateService<TICreateActionService>(); }
        }

        private TIPromptUserToCreateActionService PromptUserToCreateActionService
        {
            get { return Context.CreateService<TIPromptUserToCreateActionService>(); }
        }

        private IPeriodicScheduleService PeriodicScheduleService
        {
            get { return Context.CreateService<IPeriodicScheduleService>(); }
        }

        private ISubPeriodicScheduleService SubPeriodicScheduleService
        {
            get { return Context.CreateService<ISubPeriodicScheduleService>(); }
        }

        private ICreateFromTemplateActionService ActionService
        {
            get { return Context.CreateService<ICreateFromTemplateActionService>(); }
        }
        
        #endregion
        
        #region Protected Props

        /// <summary>
        /// Holds the entry being copied. Its Type chooses between the periodic and sub-periodic
        /// schedule services, and its Id and ActionId locate the schedule and the action.
        /// </summary>
        protected IScheduleList ParameterRecurringTransaction { get; set; }

        protected TITemplateService TemplateService
        {
            get { return Context.CreateService<TITemplateService>(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the name from _originalName. With multi, the label is dropped and the length
        /// limit is halved. Example: with a limit of 30, a 28-character name and a 6-character
        /// appended text give 34, so 4 characters are cut from the name and the result is 30 long.
        /// </summary>
        public void SetDefaultName(bool multi)
        {
            if (!string.IsNullOrEmpty(_originalName))
            {
                int maxLength = GetDefaultNameLength(multi);
                var append = multi ? "" : " " + Languages.RecurringTransactionCreateCopyAddition;
                int newLength = (_originalName + append).Length;

                if (newLength > maxLength)
                {
                    var difference = newLength - maxLength;
                    DataRecord.Name = _originalName.Substring(0, _originalName.Length - difference) + append;
                }
                else
                {
                    DataRecord.Name = _originalName + append;
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Needs Mode New and Parameters as an object array whose first item is an IScheduleList.
        /// Any failure, including the mode check's own exception, is rethrown as the one parameters
        /// exception.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            try
            {
                if (EntInfo.Mode == EditMode.New)
                {
                    var parameter = ((object[])EntInfo.Parameters);
                    ParameterRecurringTransaction = (IScheduleList)parameter[0];
                }
                else
                    throw new Exception("CreateCopyControllerBase expected to be used in EditMode.New.");
            }
            catch (Exception)
            {
                throw new Exception("EntInfo.Parameters not being provided as expected.");
            }
        }

        /// <summary>
        /// No single object service backs this controller; saving goes through the container filled
        /// in SetContainerWithObjectsToProcess.
        /// </summary>
        protected override IService ObjectService
        {
            get { return null; }
        }

        /// <summary>
        /// Works in a fixed order: schedule, name-length rule, action, template, duplicates, then
        /// injection and the copy label.
        /// </summary>
        protected override void OnAfterDataRecordCreated(TUICreateCopyBase dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            if (dataRecord == null) return;

            string propertyName = ObjectDescriber.GetName<ISchedule, string>(b => b.Name);

            IEnumerable<IBusinessRuleDescriptor> rules;

            // 1. Get Schedule
            IPeriodicSchedule schedule = ParameterRecurringTransaction.Type != ScheduleType.SubPeriodicSchedule
                ? PeriodicScheduleService.GetItemById(ParameterRecurringTransaction.Id)
                : SubPeriodicScheduleService.GetItemById(ParameterRecurringTransaction.Id); 

            // The sub-periodic case is loaded through its own service, and CopySchedule casts it
            // back when duplicating.
            IPeriodicSchedule newSchedule = CopySchedule(schedule);

            // Only the StringMaxLength rules on the schedule's Name property are kept. Any other
            // schedule type throws before anything is injected.
            switch (ParameterRecurringTransaction.Type)
            {
                case ScheduleType.PeriodicSchedule:
                    rules = PeriodicScheduleService.GetValidationRules(typeof(IPeriodicSchedule))
                        .Where(r => r.PropertyName == propertyName && r.RuleTag == "CommonBusinessRules.StringMaxLength");
                    break;
                case ScheduleType.SubPeriodicSchedule:
                    rules = SubPeriodicScheduleService.GetValidationRules(typeof(ISubPeriodicSchedule))
                        .Where(r => r.PropertyName == propertyName && r.RuleTag == "CommonBusinessRules.StringMaxLength");
                    break;
                default:
                    throw new HuxleyApplicationException(ExceptionCodes.ArgumentNotYetSupported, "Invalid ScheduleType " + ParameterRecurringTransaction.Type.ToString());
            }

            // The matches are wrapped as UI descriptors for the record type so GetRuleParameter
            // can read the limit, with int.MaxValue passed as the default.
            if (rules != null)
            {
                var ruleDescriptors = 
                    rules.Select(t => new UIBusinessRuleDescriptor(DataRecord.GetType(), propertyName, t)); 
                _propertyNameMaxLength = ruleDescriptors.GetRuleParameter("CommonBusinessRules.StringMaxLength", int.MaxValue); 
            }

            // 2. Get CreateFromTemplateAction
            ICreateFromTemplateAction action = CopyAction(ActionService.GetItemById(ParameterRecurringTransaction.ActionId));

            // 3. Get Template
            TITemplate template = TemplateService.GetItemById(action.TemplateId);

            // 4. Create Copies
            TITemplate templateCopy = GetDuplicateItem(template);

            // The copies are injected and the name labelled only when all three objects exist.
            if (newSchedule != null && action != null && templateCopy != null)
            {
                dataRecord.InjectScheduleBusinessObject(newSchedule);
                dataRecord.InjectActionBusinessObject(action);
                dataRecord.InjectTemplateBusinessObject(templateCopy);

                // The name is captured before the label is added so SetDefaultName can later start
                // over from it.
                _originalName = dataRecord.Name;
                string append = " " + Languages.RecurringTransactionCreateCopyAddition;
                int newLength = (dataRecord.Name + append).Length;
                // The name is trimmed only when a limit is known. Example: a limit of 20, a
                // 18-character name and a 5-character appended text give 23, so the name loses 3
                // characters.
                if (_propertyNameMaxLength.HasValue && newLength > _propertyNameMaxLength.Value)
                {
                    var difference = newLength - _propertyNameMaxLength.Value;
                    dataRecord.Name = dataRecord.Name.Substring(0, dataRecord.Name.Length - difference) + append;
                }
                else
                {
                    dataRecord.Name = dataRecord.Name + append;
                }
            }
        }

        /// <summary>
        /// Duplicates through the service that matches the entry's Type, the same choice used when
        /// loading the schedule.
        /// </summary>
        private IPeriodicSchedule CopySchedule(IPeriodicSchedule template)
        {
            switch (ParameterRecurringTransaction.Type)
            {
                case ScheduleType.PeriodicSchedule:
                    return PeriodicScheduleService.GetNewItem(template);
                case ScheduleType.SubPeriodicSchedule:
                    return SubPeriodicScheduleService.GetNewItem((ISubPeriodicSchedule)template);
                default:
                    throw new HuxleyApplicationException(ExceptionCodes.ArgumentNotYetSupported, "Invalid ScheduleType " + ParameterRecurringTransaction.Type.ToString());
            }
        }

        /// <summary>
        /// The prompt-user type is checked first. An action of neither generic type throws.
        /// </summary>
        private ICreateFromTemplateAction CopyAction(ICreateFromTemplateAction template)
        {
            if (template is TIPromptUserToCreateAction)
            {
                return PromptUserToCreateActionService.GetNewItem(template as TIPromptUserToCreateAction);
            }
            if (template is TICreateAction)
            {
                return CreateActionService.GetNewItem(template as TICreateAction);
            }

            throw new HuxleyApplicationException(ExceptionCodes.ArgumentNotYetSupported, "Invalid type " + template.GetType().ToString());
        }

        /// <summary>
        /// Read with Any() when saving, so it must be assigned before a save runs.
        /// </summary>
        public IEnumerable<IUIObject> SelectedCards { get; set; }

        /// <summary>
        /// Nothing is added while the record cannot be saved or the container is not a create-copy
        /// container.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            // If DataRecord is not DirtyAndValid do not save and do not set the container
            if (!DataRecord.CanPerformSave) return;

            var createContainer = container as ICreateCopyContainer;
            if (createContainer == null) return;

            var dataRecordCard = DataRecord as IUICreateCopyWithCard;

            // Without a card-capable record or any selected card, the injected copies are added
            // once, as they are.
            if (dataRecordCard == null || !SelectedCards.Any())
            {
                createContainer.Add(DataRecord.GetTemplateBusinessObject(),
                    DataRecord.GetActionBusinessObject(), DataRecord.GetScheduleBusinessObject());
                return;
            }

            // Card names are appended only when more than one card is selected; a single card just
            // sets Card.
            bool multiCardSelected = SelectedCards.Count() > 1;

            // Captured before the loop because each pass overwrites Name; otherwise card names
            // would pile up across iterations.
            string iterationName = dataRecordCard.Name;

            // Uses the full limit here, not the halved multi limit.
            int maxLength = GetDefaultNameLength(false);

            foreach (UICardLookup selectedCard in SelectedCards)
            {
                dataRecordCard.Card = selectedCard;
                if (multiCardSelected)
                {
                    var name = iterationName + " " + selectedCard.CardName;
                    // Example: a limit of 30 and the name "Monthly rent" with card "Northwind
                    // Supplies" give a 31-character name, which is cut to its first 30 characters.
                    dataRecordCard.Name = name.Length > maxLength ? name.Substring(0, maxLength) : name;
                }
                
                // Each card gets new duplicates of the template, action and schedule, made after
                // that card and name are set on the record, so no two container entries share
                // objects.
                createContainer.Add(GetDuplicateItem((TITemplate) dataRecordCard.GetTemplateBusinessObject()),
                    CopyAction(dataRecordCard.GetActionBusinessObject()), CopySchedule(dataRecordCard.GetScheduleBusinessObject()));
            }
        }

        /// <summary>
        /// Clears the dirty flag after the container is processed.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            DataRecord.ResetIsDirty();
        }

        /// <summary>
        /// Integer division rounds down: a limit of 31 becomes 15 for multi.
        /// </summary>
        public int GetDefaultNameLength(bool multi)
        {
            var defaultNameMaxLength = _propertyNameMaxLength.HasValue ? _propertyNameMaxLength.Value : 30;

            // SA-11888 - need to truncate for multi selection
            if (multi)
            {
                defaultNameMaxLength = defaultNameMaxLength / 2;
            }

            return defaultNameMaxLength;
        }

        protected abstract TITemplate GetDuplicateItem(TITemplate template);

        /// <summary>
        /// A stored 0 is reported as null, meaning no schedule has been saved.
        /// </summary>
        public int? LastSavedScheduleId
        {
            get { return Context.LastSavedScheduleId == 0 ? (int?)null : Context.LastSavedScheduleId; }
        }

        /// <summary>
        /// Gives null if the base context is not a CreateCopyContext.
        /// </summary>
        private CreateCopyContext Context
        {
            get { return base.Context as CreateCopyContext; }
        }

        #endregion
    }
}
