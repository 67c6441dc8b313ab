using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.HuxleyServices;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.EventArgs;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Mapping;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Eventing;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Model;
using Exception = System.Exception;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public abstract class BaseControllerBusinessObject<TServ, TRootPubBusObj, TPubBusObj, TUIEntList, TUIEnt> :
        BaseControllerObjects<TServ, TPubBusObj, TUIEntList, TUIEnt>,
        IControllerBusinessObject<TUIEntList, TUIEnt>
        where TServ : class, IServiceBase
        where TRootPubBusObj : class
        where TPubBusObj : class
        where TUIEntList : class, IUIModelList<TUIEnt, TPubBusObj>
        where TUIEnt : class, IUIObject<TPubBusObj>
    {
        #region Fields

        private TUIEnt _dataRecord;
        private bool _controllerCreatedDataRecord;
        protected IIdamAuthenticator _idamAuthenticator;
        #endregion

        #region Events

        public event ValidationStatusChangedHandler ValidationStatusChanged;
        public event ActionValidationResultHandler ActionValidationResult;
        private event WarningsConfirmationDelegate SaveChangesWarningHandler;
        #endregion

        private bool _trackPropertyChanges;
        private List<UIPropertyChangedEventArgs> _pendingChanges;
        private bool _hasFiredWarnings;
        private readonly IList<IUIPropertyChanged> _uiPropChangedObjects = new List<IUIPropertyChanged>();
        private readonly object _pendingChangesLock = new object();

        #region Constructors & Destructors

        /// <summary>
        /// Initialises a new instance of the controller class
        /// </summary>
        protected BaseControllerBusinessObject()
        {
            _trackPropertyChanges = false;
        }

        private IIdamAuthenticator IdamAuthenticator
        {
            get
            {
                // The authenticator is created on first use and cached. A value assigned to the
                // protected field beforehand takes its place.
                return _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context));
            }
        }

        public string GetAuthToken()
        {
            // The company name is used as the company file name for the token request.
            var companyFileInformation = new CompanyFileInformation { CompanyFileName = Context.Company.CompanyName };
            var idamToken = IdamAuthenticator.LogInAndGetAuthToken(companyFileInformation);
            return idamToken;
        }

        #endregion

        #region Property Accessors

        private bool PropertyHasChanged { get; set; }

        public bool TrackedPropertiesHaveChanged
        {
            get
            {
                // When tracking is off, every save is treated as having changes, so SaveChanges
                // never skips for lack of edits.
                if (!TrackPropertyChanges)
                {
                    return true;
                }

                return PropertyHasChanged;
            }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            base.OnResetData(repopulateOnly);

            if (_dataRecord != null && _controllerCreatedDataRecord)
            {
                _dataRecord.Cleanup();
            }

            _dataRecord = null;
            _controllerCreatedDataRecord = false;
            // Pending changes that belong to UI objects already cleaned up are dropped. This stops
            // a deferred validation from later running against disposed objects after a reset.
            lock (_pendingChangesLock)
            {
                if (_pendingChanges != null && _pendingChanges.Any())
                {
                    var cleanedUpObjects = _pendingChanges
                        .Select(a => a.ChangedObject)
                        .OfType<IUIObject>()
                        .Where(a => a.HasCleanupFired)
                        .Distinct()
                        .ToList();

                    // The cast assumes every pending ChangedObject is an IUIObject. Any other type
                    // would throw InvalidCastException here.
                    _pendingChanges.RemoveAll(a => cleanedUpObjects.Contains((IUIObject)a.ChangedObject));
                }
            }
        }


        #endregion

        /// <summary>
        /// Called before the controller performs initialization.
        /// </summary>
        protected sealed override void OnBeforeInitializedController()
        {
            // Tracking is suspended for the whole initialisation and restored in
            // OnAfterInitializedController. The catch restores it if setup throws, so the suspend
            // and restore calls stay balanced.
            try
            {
                base.OnBeforeInitializedController();
                // Context is dereferenced here before the null check below, so a null Context
                // throws at this point.
                Context.SuspendTrackingPropertyChanges();
                if (Context != null && Context.Validation != null)
                {
                    Context.Validation.OnValidationStatusChanged += CompanyFile_OnObjectValidationStatusChanged;
                }

                var context = Context as IUIContainerProcessContext;

                if (context == default(IUIContainerProcessContext))
                {
                    return;
                }

                context.SetContainerContents += SetContainerContents;
                context.ProcessContainerSuccess += ProcessContainerSuccess;
            }
            catch (Exception)
            {
                Context.RestoreTrackingPropertyChanges();
                throw;
            }
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            Context.RestoreTrackingPropertyChanges();
        }

        private void SetContainerContents(IUISetContainerContextsArgs args)
        {
            if (!(Context is IUIContainerProcessContext))
            {
                return;
            }

            var container = args.Container;

            var results = new List<IUIValidationResult>();

            SetContainerWithObjectsToProcess(container, results);

            args.ValidationResults.AddRange(results);
        }

        protected virtual void SetContainerWithObjectsToProcess(IObjectContainer container,
            List<IUIValidationResult> results)
        {
        }

        private void ProcessContainerSuccess(NotificationArgs args)
        {
            if (!(Context is IUIContainerProcessContext))
            {
                return;
            }

            if (args.EntityChanged)
            {
                OnProcessContainerSuccess();
            }
        }

        protected virtual void OnProcessContainerSuccess()
        {

        }

        /// <summary>
        /// Changes that were queued while validation was in progress are replayed once the status
        /// settles to something other than InProgress or ValidationFailure. Each entity is
        /// validated once, with its distinct changed property names.
        /// </summary>
        private void CompanyFile_OnObjectValidationStatusChanged(object sender, System.EventArgs e)
        {
            List<UIPropertyChangedEventArgs> pendingUpdates;
            lock (_pendingChangesLock)
            {
                if (_pendingChanges == null || !_pendingChanges.Any())
                {
                    return;
                }

                if (Context == null)
                {
                    return;
                }

                if (Context.Validation == null)
                {
                    return;
                }

                if (Context.Validation.ValidationStatus == ObjectValidationState.InProgress ||
                    Context.Validation.ValidationStatus == ObjectValidationState.ValidationFailure)
                {
                    return;
                }

                // The queue is copied and cleared inside the lock, and validation runs outside it.
                // This means changes raised during Validate are queued afresh rather than
                // deadlocking or being lost.
                pendingUpdates = _pendingChanges.ToList();
                _pendingChanges.Clear();
            }

            var cleanedUpObjects = pendingUpdates.Select(a => a.ChangedObject)
                                                                .OfType<IUIObject>()
                                                                .Where(a => a.HasCleanupFired)
                                                                .Distinct();

            // Same filtering as OnResetData, because an object can be cleaned up between being
            // queued and being replayed.
            pendingUpdates.RemoveAll(a => cleanedUpObjects.Contains((IUIObject)a.ChangedObject));

            foreach (var entity in pendingUpdates.Select(x => x.ChangedObject).Distinct())
            {
                var entityAsValidatable = entity as IUIValidatable;

                if (entityAsValidatable == null)
                {
                    continue;
                }

                var properties =
                    pendingUpdates.Where(x => (object)x.ChangedObject == entityAsValidatable).Select(x => x.PropertyName).Distinct();
                Validate(entityAsValidatable, properties);
            }
        }

        protected override void Cleanup()
        {
            // Only the record this controller built is cleaned up. An injected record is left to
            // its owner.
            if (_controllerCreatedDataRecord && IsDataRecordLoaded)
            {
                ((IUIObject) DataRecord).Cleanup();
            }

            // Handlers are detached from every model ever set up, so a disposed controller
            // receives no further change events.
            _uiPropChangedObjects.ForEach(x => x.UIPropertyChanged -= EntityUIModelPropertyChanged);
            _uiPropChangedObjects.Clear();
            lock (_pendingChangesLock)
            {
                _pendingChanges?.Clear();
            }

            ValidationStatusChanged = null;
            ActionValidationResult = null;
            OnDeleteWarningsNotification = null;
            OnSaveWarningsHandler = null;
            OnInvokeSecondarySave = null;

            if (Context != null && Context.Validation != null)
            {
                Context.Validation.OnValidationStatusChanged -= CompanyFile_OnObjectValidationStatusChanged;
            }

            var context = Context as IUIContainerProcessContext;

            if (context != null)
            {
                context.SetContainerContents -= SetContainerContents;
                context.ProcessContainerSuccess -= ProcessContainerSuccess;
            }

            base.Cleanup();
        }


        /// <summary>
        /// This is called after data loading, but before data is retured within the DataRecord property
        /// </summary>
        protected virtual void OnAfterDataRecordLoaded(TUIEnt dataRecord)
        {

        }

        /// <summary>
        /// Called after auto-creation of the datarecord.  Gives the developer option to further customise the new item as required.
        /// </summary>
        /// <param name="dataRecord"></param>
        protected virtual void OnAfterDataRecordCreated(TUIEnt dataRecord)
        {

        }

        #region Object Creation Accessors
        /// <summary>
        /// This method is to be overridden when adding new items, to prepopulate some default values (if required)
        /// </summary>
        /// <returns></returns>
        public virtual TPubBusObj GetNewItem()
        {
            return null;
        }
        /// <summary>
        /// Gets the data object identified by the identifier from the database webservice.
        /// </summary>
        public virtual TPubBusObj GetDataObject()
        {
            return null;
        }
        #endregion

        #region Data Record Accessors

        /// <summary>
        /// The record is loaded or created lazily on first read. Edit and Readonly modes fetch it,
        /// and New mode asks GetNewItem. When that returns null, a default UI model is constructed
        /// instead. Any other mode falls to the default constructor.
        /// </summary>
        public TUIEnt DataRecord
        {
            get
            {
                if (!IsDataRecordLoaded)
                {
                    TPubBusObj pubBusObject = null;
                    
                    switch (EntInfo.Mode)
                    {
                        case EditMode.Edit:
                        case EditMode.Readonly:
                            pubBusObject = GetDataObject();
                            break;
                        case EditMode.New:
                            pubBusObject = GetNewItem();
                            break;
                    }

                    var entity = pubBusObject == null ?
                        this.ConstructUIModel<TPubBusObj, TUIEnt>() :
                        this.ConstructUIModel<TPubBusObj, TUIEnt>(pubBusObject);

                    // Only records created here are cleaned up by the controller. A record
                    // supplied through InvokeInjectDataRecord is owned by the caller.
                    if (entity != null)
                    {
                        // The lazy path skips OnAfterInjectDataRecord, so OnAfterDataRecordLoaded
                        // and OnAfterDataRecordCreated run only for injected records.
                        InjectDataRecord(entity);
                        _controllerCreatedDataRecord = true;
                    }
                }

                return _dataRecord;
            }
        }

        public bool IsDataRecordLoaded => _dataRecord != null;

        /// <summary>
        /// Enables the DataRecord to be retrieved as an IUIObject instead of TUIEnt (typically for generic screen scenarios).
        /// </summary>
        /// <returns></returns>
        public IUIObject GetDataRecord()
        {
            return DataRecord;
        }

        public bool IsDataRecordForeignCurrency
        {
            get
            {
                var foreignCurrencyTransaction = DataRecord as IUIForeignCurrencyTransaction;
                return foreignCurrencyTransaction != null && foreignCurrencyTransaction.ForeignCurrencyId.HasValue;
            }
        }

        public void InvokeInjectDataRecord(IUIObject dataRecord)
        {
            if (!ReferenceEquals(_dataRecord, dataRecord))
            {
                if (_controllerCreatedDataRecord && _dataRecord != null)
                {
                    _dataRecord.Cleanup();
                }

                _controllerCreatedDataRecord = false;
            }

            InjectDataRecord(dataRecord);
            OnAfterInjectDataRecord();
        }

        private void InjectDataRecord(IUIObject dataRecord)
        {
            // A record that is not a TUIEnt leaves _dataRecord null, and DataRecord will then load
            // its own record on next access.
            _dataRecord = dataRecord as TUIEnt;

            SetupUIModel(_dataRecord);
        }

        /// <summary>
        /// Callback used by the controller to further manipulate DataRecord after assignment.
        /// </summary>
        /// <remarks>
        /// Will be called after the InjectDataRecord() method.
        /// </remarks>
        private void OnAfterInjectDataRecord()
        {
            if (_dataRecord == null)
            {
                return;
            }

            // UI change events are suppressed while the load and create hooks populate the record,
            // so their assignments are neither validated nor queued.
            _dataRecord.SuppressUIPropertyChanged = true;
            switch (EntInfo.Mode)
            {
                case EditMode.Edit:
                case EditMode.Readonly:
                    Context.SuspendTrackingPropertyChanges();
                    OnAfterDataRecordLoaded(_dataRecord);
                    Context.RestoreTrackingPropertyChanges();
                    break;

                case EditMode.New:
                    OnAfterDataRecordCreated(_dataRecord);
                    // A new record is dirty from the start, so it can be saved without any user
                    // edit.
                    PropertyHasChanged = true;
                    break;
            }
            _dataRecord.SuppressUIPropertyChanged = false;
        }

        protected override void SetupUIModel(IUIObject entity)
        {
            base.SetupUIModel(entity);

            if (entity != null)
            {
                entity.SetValidator(ObjectService as IValidator);
                entity.UIPropertyChanged += EntityUIModelPropertyChanged;
                _uiPropChangedObjects.Add(entity);
            }
        }

        protected override void SetupUIModel(IUIModelList modelList)
        {
            base.SetupUIModel(modelList);

            var list = modelList as IUIEntityList;

            if (list != null)
            {
                list.SetValidator(ObjectService as IValidator);
                list.UIPropertyChanged += EntityUIModelPropertyChanged;
                _uiPropChangedObjects.Add(list);
            }
        }

        private void EntityUIModelPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            InvokePropertyChanged(sender, e.PropertyName);
            OnUIModelPropertyChanged(e);
        }

        protected virtual void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            // While validation is in a failed state, a change is neither validated nor queued, and
            // PropertyHasChanged is left as it is.
            if (Context.Validation != null && Context.Validation.ValidationStatus == ObjectValidationState.ValidationFailure)
            {
                return;
            }

            // While validation is in progress, the change is deferred to
            // CompanyFile_OnObjectValidationStatusChanged instead of being validated immediately.
            if (Context.Validation != null && Context.Validation.ValidationStatus == ObjectValidationState.InProgress)
            {
                lock (_pendingChangesLock)
                {
                    if (_pendingChanges == null)
                    {
                        _pendingChanges = new List<UIPropertyChangedEventArgs>();
                    }

                    _pendingChanges.Add(e);
                }
            }
            else
            {
                var validatable = e.ChangedObject as IUIValidatable;

                if (validatable == null)
                {
                    return;
                }

                Validate(validatable, new List<string> { e.PropertyName }, e.SecondaryChange);
            }

            // A change only counts towards TrackedPropertiesHaveChanged while the context is
            // tracking. Loading in Edit or Readonly mode suspends tracking, so values set during
            // load do not mark the record dirty.
            if (!Disposed && Context.TrackPropertyChangeState == TrackPropertyChangeState.Enabled)
            {
                PropertyHasChanged = true;
            }
        }
        #endregion

        #region Save

        /// <summary>
        /// Indication as to whether this object should be saved via processor Context.
        /// </summary>
        /// <remarks>
        /// If left as default value, SaveChanges operation will typically invoke processor SaveAllChanges call.
        /// 
        /// To prevent this (or vice versa), override this property and return the appropriate value.
        /// </remarks>
        protected virtual bool SaveViaContainerService => Context is IUIContainerProcessContext;

        public SaveResult SaveChanges(IEnumerable<IUIObject> entitiesToSave)
        {
            // Nothing is saved before initialisation or when tracking reports no edits. The null
            // return is the same value a save that completed also returns.
            if (!IsInitialised || !TrackedPropertiesHaveChanged)
            {
                return null;
            }
            // The container path bypasses filtering, pre-validation and the per-object save steps,
            // and it does not reset PropertyHasChanged.
            if (SaveViaContainerService)
            {
                return SaveObjectContainer();
            }

            // The warning handler is attached before the try block, and the finally block always
            // detaches it, even on an early return.
            SaveChangesOnBeforeProcess();

            try
            {
                var objectsToSave = SaveChangesFilterObjectsToSave(entitiesToSave);

                if (objectsToSave != null && objectsToSave.Any())
                {
                    var results = SaveChangesPreValidateObjectsToSave(objectsToSave);

                    if (results != null)
                    {
                        // HandleSaveValidationResults throws on errors instead of returning
                        // Invalid. In that case the catch below decides whether the UI exception
                        // is rethrown.
                        if (HandleSaveValidationResults(results) == ValidationResult.Invalid)
                        {
                            return new SaveResult { SaveSuccess = false };
                        }
                    }
                    if (!SaveChangesProcessAllObjects(objectsToSave))
                    {
                        return new SaveResult { SaveSuccess = false };
                    }

                }

                // This runs even when the filter returns no objects, so the record is marked saved
                // without any service call.
                SaveChangesOnAfterSaveSuccess();
                PropertyHasChanged = false;
            }
            catch (HuxleyUIValidationException validationException)
            {
                // The exception is rethrown when no listener took the results or when an Error was
                // raised. Otherwise the save fails quietly with a failed result.
                if (ProcessActionValidationResults(validationException.ValidationResults))
                {
                    throw;
                }
                return new SaveResult { SaveSuccess = false };
            }
            catch (HuxleyValidationException exception)
            {
                HandleValidationException(exception);
                return new SaveResult { SaveSuccess = false };
            }
            finally
            {
                SaveChangesOnAfterProcess();
            }
            return null;
        }

        protected SaveResult SaveObjectContainer()
        {
            var context = Context as IUIContainerProcessContext;
            if (context == null)
            {
                return null;
            }

            // A validation failure that a listener handles below leaves the failed result.
            SaveResult saveResult = new SaveResult { SaveSuccess = false };
            SetupWarningHandler();
            try
            {
                saveResult = context.ProcessContainerObject();
                SaveChangesOnAfterSaveSuccess();
            }
            catch (HuxleyUIValidationException validationException)
            {
                if (ProcessActionValidationResults(validationException.ValidationResults))
                {
                    throw;
                }
            }
            catch (HuxleyValidationException exception)
            {
                HandleValidationException(exception);
            }
            finally
            {
                // The handler is torn down even when the container process throws.
                TearDownWarningHandler();
            }
            return saveResult;
        }

        protected virtual bool SaveChangesProcessAllObjects(IEnumerable<IUIObject> filteredObjectsToSave)
        {
            // Each object is saved in sequence: extract, pre-hook, save, post-hook, secondary
            // save, then clear dirty. If a later object throws, the earlier objects stay saved and
            // clean.
            new Action<IEnumerable<IUIObject>>(objectsToSave =>
            {
                foreach (var uiToSave in objectsToSave.Where(a=>a.CanPerformSave))
                {
                    var pubToSave = SaveChangesExtractPrimaryObjectToSave(uiToSave);
                    SaveChangesPrePerformSave(uiToSave, pubToSave);

                    var savedObject = SaveChangesPerformSave(pubToSave);

                    SaveChangesPostPerformSave(uiToSave, savedObject);

                    InvokeSecondarySave(savedObject);

                    uiToSave.ResetIsDirty();
                }
            })(filteredObjectsToSave);

            return true;
        }

        private void RaiseSaveChangesWarning(WarningsConfirmationEventArgs args)
        {
            SaveChangesWarningHandler?.Invoke(args);
        }
        protected bool HasFiredWarningsOnSave => _hasFiredWarnings;

        public bool TrackPropertyChanges
        {
            get { return _trackPropertyChanges; }
            protected set { _trackPropertyChanges = value; }
        }

        #endregion

        #region Save Changes Lifecycle Methods

        #region OnBefore

        private void SaveChangesOnBeforeProcess()
        {
            // Validation notifications via Warnings/Errors Events.
            SetupWarningHandler();
        }


        protected void SetupWarningHandler()
        {
            SaveChangesWarningHandler += BaseControllerBusinessObject_WarningConfirmationHandler;
            // The flag is reset when the handler is attached, so HasFiredWarningsOnSave reflects
            // only the current save.
            _hasFiredWarnings = false;
            var context = Context as IUIContainerProcessContext;
            if (context == null)
            {
                return;
            }
            context.ProcessValidationMessages += ProcessorProcessValidationMessages;
        }

        private void ProcessorProcessValidationMessages(IUIProcessValidationMessageArgs args)
        {
            HandleSaveValidationResults(args.ValidationMessages);
            // The container process always continues after messages, because errors throw and a
            // declined warning throws from the handler instead.
            args.Proceed = true;
        }

        protected void TearDownWarningHandler()
        {
            SaveChangesWarningHandler -= BaseControllerBusinessObject_WarningConfirmationHandler;
            _hasFiredWarnings = false;
            var context = Context as IUIContainerProcessContext;
            if (context == null)
            {
                return;
            }
            context.ProcessValidationMessages -= ProcessorProcessValidationMessages;
        }

        protected virtual IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            return uiObjectsToSave;
        }

        protected virtual IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(
            IEnumerable<IUIObject> uiObjects)
        {
            IEnumerable<IUIValidationResult> results = new List<IUIValidationResult>();
            foreach (var uiObject in uiObjects)
            {
                var objectResults = uiObject.ValidationResults();
                if (objectResults != null)
                {
                    results = results.Concat(objectResults);
                }
            }
            return results;
        }

        protected virtual object SaveChangesExtractPrimaryObjectToSave(IUIObject uiObject)
        {
            var root = uiObject as IUIObject<TRootPubBusObj>;
            // Only objects whose business object is the root type are extracted. Any other object
            // yields null.
            return root?.BusinessObject;
        }
        #endregion

        #region Preform Save

        protected virtual void SaveChangesPrePerformSave(IUIObject uiObjectToSave, object extractedObject)
        { }


        protected virtual object SaveChangesPerformSave(object objectToSave)
        {
            return null;
        }


        protected virtual void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        { }
        #endregion

        #region Post Save

        protected virtual void SaveChangesOnAfterSaveSuccess()
        { }

        private void SaveChangesOnAfterProcess()
        {
            TearDownWarningHandler();
        }
        #endregion

        #endregion

        #region Secondary Save

        public event SecondarySaveHandler OnInvokeSecondarySave;

        /// <summary>
        /// The saved object is wrapped in the first UI model type mapped for its business type.
        /// Listeners must set ExecutedOk, or the whole save fails. Each missing piece returns
        /// silently before the event is raised.
        /// </summary>
        protected void InvokeSecondarySave(object savedObject)
        {
            if (savedObject == null)
            {
                return;
            }

            var uiModelTypes = UIModel.GetUIModelTypeForBusinessObjectType(savedObject);
            if (uiModelTypes == null)
            {
                return;
            }

            var uiModelType = uiModelTypes.FirstOrDefault();
            if (uiModelType == null)
            {
                return;
            }

            var uiObject = Activator.CreateInstance(uiModelType, new object[] { savedObject }) as IUIObject;
            if (uiObject == null)
            {
                return;
            }

            ((IUIContextInjector)uiObject).SetContext(Context);
            OnSecondarySaveInitiated(uiObject);

            if (OnInvokeSecondarySave == null)
            {
                return;
            }

            var args = new SecondarySaveHandlerArgs(uiObject);
            OnInvokeSecondarySave(args);
            if (!args.ExecutedOk)
            {
                throw new HuxleyUIException(UIExceptionCode.SecondarySaveFailed);
            }
        }

        protected virtual void OnSecondarySaveInitiated(IUIObject savedObject)
        {
        }

        public virtual void SecondarySave(IUIObject savedObject)
        {
        }

        #endregion

        #region Save Changes Exception Handlers
        private void BaseControllerBusinessObject_WarningConfirmationHandler(
            WarningsConfirmationEventArgs warnings)
        {
            if (warnings != null && warnings.Warnings.Any())
            {
                InvokeOnSaveWarningsHandler(warnings);
            }
            _hasFiredWarnings = true;
        }

        protected void HandleValidationException(HuxleyValidationException exception)
        {
            bool rethrowError;
            var results = ProcessValidationException(exception, out rethrowError);
            // Either a conversion issue or an unhandled or Error result escalates the exception to
            // a UI validation exception.
            rethrowError = ProcessActionValidationResults(results) || rethrowError;
            if (rethrowError)
            {
                throw new HuxleyUIValidationException(results);
            }
        }

        protected virtual IEnumerable<IUIValidationResult> ProcessValidationException(HuxleyValidationException exception,
            out bool rethrowError)
        {
            return ConvertIResultToUIResult(exception.ValidationResults, out rethrowError);
        }

        protected IEnumerable<IUIValidationResult> ConvertIResultToUIResult(IEnumerable<IValidationResult> allResults,
            out bool conversionIssue)
        {
            return ModelUtils.ConvertIResultToUIResult(allResults, Context, out conversionIssue);
        }

        protected virtual ValidationResult HandleSaveValidationResults(
            IEnumerable<IUIValidationResult> validationResults)
        {
            // Any Error aborts the save by throwing. Warnings need user consent, and declining
            // them throws SaveCancelledByUserOnWarning.
            if (validationResults.Any(x => x.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(validationResults);
            }
            if (validationResults.Any(x => x.Severity == Severity.Warning))
            {
                InvokeOnSaveWarningsHandler(validationResults.Where(x => x.Severity == Severity.Warning));
            }
            return ValidationResult.Valid;
        }
        #endregion

        #region Validation Methods
        protected void ProcessLocalValidationResults()
        {
            var control = DataRecord as UIObject<TPubBusObj>;

            if (control != null)
            {
                var conflicts = control.ValidationResultsLocal().ToListWithCheck();

                // An exception is thrown only when local errors exist and either no listener is
                // attached or an Error event was raised.
                if (conflicts.Any(a => a.Severity == Severity.Error) && ProcessActionValidationResults(conflicts))
                {
                    throw new HuxleyUIValidationException(conflicts);
                }
            }
        }

        /// <summary>
        /// Reorganises the UI Results if required
        /// </summary>
        /// <param name="uiResults">Validation Results</param>
        /// <returns></returns>
        /// <remarks>This method should be overridden as required</remarks>
        public virtual IEnumerable<IUIValidationResult> ReorderUiResults(IEnumerable<IUIValidationResult> uiResults)
        {
            return uiResults;
        }

        /// <summary>
        /// Raise any local validation errors in the order they are recieved.
        /// </summary>
        /// <param name="uiResults">IUIValidationResults to raise as action validations</param>
        /// <returns>True when no handler is attached, there are no results or an error result was raised, otherwise false.</returns>
        /// <remarks>
        /// As it is processing in order, if any error results of low index fail, consumers
        /// will not have the opportunity to acknowledge results of higher index.
        /// </remarks>
        protected bool ProcessActionValidationResults(IEnumerable<IUIValidationResult> uiResults)
        {
            // With no listener attached, results are treated as needing a rethrow, so callers that
            // use this return value propagate the exception.
            if (ActionValidationResult == null)
            {
                return true;
            }

            //This code ensures all errors are preceded by a Valid event.
            //For example, if you have 3 errors, 4 events will fire.  A Valid event, then the error events.
            ActionValidationResult(new UIValidationResult(null, string.Empty));

            if (!uiResults.Any())
            {
                return true;
            }

            uiResults = ReorderUiResults(uiResults);

            // The name isValid is misleading. It becomes true once any raised result is an Error,
            // or once a property has no matching result at all. Callers read true as "rethrow".
            var isValid = false;
            var uniques = new List<UniqueProperty>();

            foreach (var uiResult in uiResults)
            {
                var propName = uiResult.PropertyName;
                var uiObject = uiResult.UIObject;

                // Each property and object pair is kept once, in first-seen order, so at most one
                // event is raised per pair.
                if (uniques.Count(x => x.PropertyName == propName && x.UIObject.Equals(uiObject)) == 0)
                {
                    uniques.Add(new UniqueProperty {PropertyName = propName, UIObject = uiObject});
                }
            }

            foreach (var unique in uniques)
            {
                var currentObject = unique.UIObject;
                // Results are re-enumerated once per unique pair, so an expensive or single-use
                // enumerable from ReorderUiResults is evaluated many times.
                var currentResults = uiResults.Where(x => x.UIObject.Equals(currentObject));
                var firstResult = GetFirstValidationResult(currentResults, unique.PropertyName);

                if (firstResult != null)
                {
                    ActionValidationResult(firstResult);
                    // An Error that was raised earlier stays sticky. A later Warning for another
                    // pair cannot turn the outcome back to false.
                    isValid = isValid || firstResult.Severity == Severity.Error;
                }
                else
                {
                    isValid = true;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Sends any validations relating to an object out to 'ActionValidationResults' event
        /// Handles the order or priority of the validation result.
        /// </summary>
        /// <param name="results">An enumerable set of IUIValidationResults</param>
        /// <param name="propertyName">Name of the property</param>
        protected IUIValidationResult GetFirstValidationResult(IEnumerable<IUIValidationResult> results, string propertyName)
        {
            IUIValidationResult result = null;

            if (results.Count() > 0)
            {
                var currentErrors = results.Where(x => x.PropertyName == propertyName);

                // This is to handle the ordering or priority of when
                // validation messages are sent out to the UI
                result = FindFirstMessage(currentErrors, Severity.Error) ??
                    FindFirstMessage(currentErrors, Severity.Warning) ??
                        FindFirstMessage(currentErrors, Severity.Info);
            }
            return result;
        }

        /// <summary>
        /// Does a linq search on the collection of IUIValidationResults by the given
        /// error severity
        /// </summary>
        /// <param name="results">Enumerable Collection of IUIValidationResults</param>
        /// <param name="severity">Severity Type (and in this method, error type)</param>
        /// <returns>First(FirstOrDefault) result based on the given severity type</returns>
        private static IUIValidationResult FindFirstMessage(IEnumerable<IUIValidationResult> results, Severity severity)
        {
            return results.FirstOrDefault(x => x.Severity == severity);
        }

        #endregion

        #region Validation Operations
        /// <summary>
        /// Performs validation on all the given properties on given IUIValidatable entity
        /// </summary>
        public ValidationState Validate(IUIValidatable entity)
        {
            // Validate just object, not properties
            List<string> properties = new List<string> { string.Empty };

            return Validate(entity, properties, false);
        }

        /// <summary>
        /// Perform validate on all properties of the entity passed in.
        /// This forcefully validates all required validation issues.
        /// </summary>
        /// <param name="entity">Validatable object</param>
        /// <returns></returns>
        /// <remarks>
        /// As this is an expensive validation, you should use this method very infrequently.
        /// As an example - this is being used in the CreateContraEntryExpenseCheque and SortList which 
        /// both require this level of validation to be triggered before creating items from columns.
        /// It would also be used in a 'Save as new' type operation(s) where key fields need revalidating, such as with transactions.
        /// </remarks>
        public ValidationState ValidateAllProperties(IUIValidatable entity)
        {
            IEnumerable<string> propertyNames = Enumerable.Empty<string>();

            return Validate(entity, propertyNames, false);
        }

        /// <summary>
        /// Convenience method to utilise ValidateAllProperties(entity) with the DataRecord if it exists.
        /// </summary>
        public ValidationState ValidateDataRecord()
        {
            if (IsDataRecordLoaded)
            {
                return ValidateAllProperties(DataRecord);
            }
            return ValidationState.Valid;
        }

        /// <summary>
        /// Performs validation on the given IUIValidatable with a singular property
        /// </summary>
        public ValidationState Validate(IUIValidatable entity, string propertyName)
        {
            List<string> properties = new List<string> { propertyName };
            return Validate(entity, properties, false);
        }

        /// <summary>
        /// Public interface to Validate
        /// </summary>
        public ValidationState Validate(IUIValidatable entity, IEnumerable<string> propertyNames)
        {
            return Validate(entity, propertyNames, false);
        }

        /// <summary>
        /// Performs validation on given IUIValidatable entity with the properties given
        /// </summary>
        private ValidationState Validate(IUIValidatable validate, IEnumerable<string> propertyNames,
                                         bool secondaryChange)
        {
            if (validate == null)
            {
                return ValidationState.Valid;
            }

            var results = validate.ValidationResults(propertyNames, true);

            var fullResults = BuildFullValidationResults(results, validate, propertyNames);

            fullResults = ReorderUiResults(fullResults);

            FireValidationStatusChanged(fullResults, secondaryChange);

            return GenerateValidationState(fullResults);
        }

        private static ValidationState GenerateValidationState(IEnumerable<IUIValidationResult> fullResults)
        {
            var hasErrors = fullResults.Any(x => x.Severity == Severity.Error);
            var hasWarnings = fullResults.Any(x => x.Severity == Severity.Warning);
            var hasInfo = fullResults.Any(x => x.Severity == Severity.Info);
            // Flags are combined, so an entity with both warnings and info reports Valid | Warning
            // | Info. Only the presence of an Error makes it Invalid.
            var state = hasErrors ? ValidationState.Invalid : ValidationState.Valid;

            state = hasWarnings ? (ValidationState.Warning | state) : state;
            state = hasInfo ? (ValidationState.Info | state) : state;
            return state;
        }

        /// <summary>
        /// Method to raise ValidationStatusChanged
        /// </summary>
        protected virtual void FireValidationStatusChanged(IEnumerable<IUIValidationResult> results, bool secondaryChange)
        {
            // One event is raised per distinct property name, carrying the highest-priority result
            // for that property.
            var propertyNames = results.Select(x => x.PropertyName).Distinct();

            foreach (var propertyName in propertyNames)
            {
                var firstResult = GetFirstValidationResult(results, propertyName);

                if (firstResult != null)
                {
                    InvokeValidationStatusChanged(firstResult, secondaryChange);
                }
            }
        }

        protected void InvokeValidationStatusChanged(IUIValidationResult result, bool secondaryChange)
        {
            if (result == null)
            {
                return;
            }

            ValidationStatusChanged?.Invoke(result, secondaryChange);
        }

        /// <summary>
        /// Creates the uiResults to be used both the UI and by Validation Service
        /// </summary>
        /// <param name="results">error results from the Validation Service</param>
        /// <param name="entity">An entity, derived from the IUIValidatable interface</param>
        /// <param name="propertyNames">An enumerable collection of the properties names to be observed</param>
        /// <returns>An Enumerable(list) containing valid IUIValidationResults</returns>
        private static IEnumerable<IUIValidationResult> BuildFullValidationResults(
            IEnumerable<IUIValidationResult> results, IUIValidatable entity, IEnumerable<string> propertyNames)
        {
            // Results are built in a fixed order: an object-level placeholder first when
            // validating the whole object, then the service results, then a blank result for each
            // requested property that came back with none. The blank results are what clear an
            // earlier message from the UI. For example, asking for "Amount" and "Date" when only
            // "Amount" fails adds one placeholder for "Date".
            List<IUIValidationResult> fullResults = new List<IUIValidationResult>();

            // If the property names is empty, i.e. we are validating a UIObject
            // rather than a property, then we need to add this into the results 
            // validation service will not return any result objects if results are valid
            if (propertyNames == null || (propertyNames.Count() == 1 && string.IsNullOrEmpty(propertyNames.ElementAt(0))))
            {
                fullResults.Add(new UIValidationResult(entity, String.Empty));
            }

            fullResults.AddRange(results);

            if (propertyNames != null)
            {
                foreach (var name in propertyNames)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        // If a uiresult returns with a string.Empty HAS to be first in the results
                        if (fullResults.Count(x => x.PropertyName.Equals(name)) <= 0)
                        {
                            fullResults.Add(new UIValidationResult(entity, name));
                        }
                    }
                }
            }

            return fullResults;
        }
        #endregion

        #region Save with Warnings

        public event SaveWarningDelegate OnSaveWarningsHandler;

        /// <summary>
        /// Raises the OnSaveWarningsHandler and returns whether converting the service warnings had an issue
        /// </summary>
        /// <param name="wcea">The returned service warning notification</param>
        protected bool InvokeOnSaveWarningsHandler(WarningsConfirmationEventArgs wcea)
        {
            bool hasConversionIssue;
            var uiResults = ConvertIResultToUIResult(wcea.Warnings, out hasConversionIssue);
            InvokeOnSaveWarningsHandler(uiResults);
            // Proceed is set only after the handler returns, and a refusal throws first. A reached
            // return therefore always means the user agreed.
            wcea.Proceed = true;
            return hasConversionIssue;
        }

        protected void InvokeOnSaveWarningsHandler(IEnumerable<IUIValidationResult> warnings)
        {
            if (OnSaveWarningsHandler == null)
            {
                return;
            }
            // Only Warning results are passed on. With no listener attached, the warnings are
            // accepted without asking.
            var warningArgs = new UIWarningConfirmationEventArgs(warnings.Where(x => x.Severity == Severity.Warning));
            OnSaveWarningsHandler(warningArgs);
            if (!warningArgs.Proceed)
            {
                throw new HuxleyUIException(UIExceptionCode.SaveCancelledByUserOnWarning);
            }
        }
        #endregion

        #region Delete

        public event DeleteWarningDelegate OnDeleteWarningsNotification;

        /// <summary>
        /// Deletes a business object that has the same storage identifier as the UI model passed in.
        /// </summary>
        /// <param name="entityToDelete">UIModel to delete</param>
        public void DeleteItem(IUIObject entityToDelete)
        {
            if (IsInitialised == false)
            {
                return;
            }

            if (!(entityToDelete is TUIEnt))
            {
                return;
            }

            // A new record without an identifier has never been stored, so there is nothing to
            // delete.
            if (EntInfo.Mode == EditMode.New)
            {
                if (EntInfo.Id == null)
                {
                    return;
                }
            }

            try
            {
                CallServiceDelete(entityToDelete);
            }
            catch (HuxleyValidationException exception)
            {
                // The YourLastTransaction validation code is tolerated as a successful delete. Any
                // other validation failure propagates and skips the reset.
                if (
                    !exception.ValidationResults.Any(
                        v => (TransactionValidationCode) v.Code == TransactionValidationCode.YourLastTransaction))
                {
                    throw;
                }
            }

            OnAfterDeleteItem();
            InvokeBackgroundResetData();
        }

        protected void OnDeleteWarningsRaised(WarningsConfirmationEventArgs wcea)
        {
            // With no warnings or no listener, Proceed keeps its value from the args, so the
            // outcome depends on the default of WarningsConfirmationEventArgs.
            if (!wcea.Warnings.Any() || OnDeleteWarningsNotification == null)
            {
                return;
            }

            bool hasConversionIssue;
            var warningArgs = new UIWarningConfirmationEventArgs(ConvertIResultToUIResult(wcea.Warnings, out hasConversionIssue));
            OnDeleteWarningsNotification(warningArgs);
            wcea.Proceed = warningArgs.Proceed;
        }

        protected virtual void OnAfterDeleteItem()
        {
        }

        protected virtual IDeletingService GetDeletingService()
        {
            return ObjectService as IDeletingService;
        }

        protected virtual void CallServiceDelete(IUIObject objectToDelete)
        {
            int id;

            var entity = objectToDelete as IUIEntity;
            if (entity != null)
            {
                id = entity.Id;
            }
            else
            {
                // When the object has no integer Id property, the delete is skipped silently, and
                // the caller still resets data as if it had succeeded.
                if (!TryGetObjectId(objectToDelete, out id))
                {
                    return;
                }
            }

            var deletingService = GetDeletingService();

            if (deletingService == null)
            {
                throw new HuxleyUIException(UIExceptionCode.DeleteServiceNotFound);
            }

            IEnumerable<IValidationResult> warnings;
            // A false return means warnings blocked the delete. It is retried only after the user
            // agrees, through the overload without warnings.
            if (!deletingService.DeleteItem(id, out warnings))
            {
                var wcea = new WarningsConfirmationEventArgs(warnings);
                OnDeleteWarningsRaised(wcea);
                if (wcea.Proceed)
                {
                    deletingService.DeleteItem(id);
                }
                else
                {
                    throw new HuxleyUIException(UIExceptionCode.DeleteCancelledByUser);
                }
            }

        }

        private bool TryGetObjectId(IUIObject objectToDelete, out int id)
        {
            id = -1;
            var isValid = false;
            // The Id is found by reflection on the runtime type. A missing Id or a non-int Id
            // returns false with id set to -1.
            var pi = objectToDelete.GetType().GetProperty("Id");
            if (pi != null && pi.PropertyType == typeof(int))
            {
                id = (int)pi.GetValue(objectToDelete, null);
                isValid = true;
            }
            return isValid;
        }

        /// <summary>
        /// Insert Item into the database and handles warnings if required. This is a convenience method for inheriting controllers to use 
        /// for inserting items into the database and handling warnings.
        /// </summary>
        /// <typeparam name="T">Type of object to insert</typeparam>
        /// <typeparam name="TService">Type of Service to call to Insert the item</typeparam>
        /// <param name="item">Item to insert into the database</param>
        /// <param name="itemService">Implented IBusinessObjectService to be called</param>
        /// <param name="warningDelegate">The action that handles whatever you want to do with the warnings.
        ///
        /// Syntax: (WarningsConfirmationEventArgs args) => {/*Do Something*/};
        /// </param>
        protected static T InsertAndHandleWarnings<T, TService>(T item, TService itemService, Action<WarningsConfirmationEventArgs> warningDelegate) where T : class, IAggregateRoot where TService : IBusinessObjectService<T>
        {
            IEnumerable<IValidationResult> results;
            T postedResult = itemService.InsertItem(item, out results);

            // The first call reports results through its out parameter. On warnings the item is
            // sent again only if the delegate sets Proceed. Otherwise the first call's result is
            // returned as it stands.
            if (results.Any(x => x.Severity == Severity.Warning))
            {
                WarningsConfirmationEventArgs wcea = new WarningsConfirmationEventArgs(results);
                warningDelegate(wcea);

                if (wcea.Proceed)
                {
                    postedResult = itemService.InsertItem(item);
                }
            }

            return postedResult;
        }

        /// <summary>
        /// Update Item into the database and handles warnings if required. This is a convenience method for inheriting controllers to use 
        /// for updating items in the database and handling warnings.
        /// </summary>
        /// <typeparam name="T">Type of object to update</typeparam>
        /// <typeparam name="TService">Type of Service to call to update the item</typeparam>
        /// <param name="item">Item to update in the database</param>
        /// <param name="itemService">Implented IBusinessObjectService to be called</param>
        /// <param name="warningDelegate">The action that handles whatever you want to do with the warnings.
        ///
        /// Syntax: (WarningsConfirmationEventArgs args) => {/*Do Something*/};
        /// </param>
        protected static T UpdateAndHandleWarnings<T, TService>(T item, TService itemService, Action<WarningsConfirmationEventArgs> warningDelegate) where T : class, IAggregateRoot where TService : IBusinessObjectService<T>
        {
            IEnumerable<IValidationResult> results;
            T postedResult = itemService.UpdateItem(item, out results);
            
            // Same two-step pattern as InsertAndHandleWarnings: a second update runs only once the
            // delegate agrees.
            if (results.Any(x => x.Severity == Severity.Warning))
            {
                WarningsConfirmationEventArgs wcea = new WarningsConfirmationEventArgs(results);
                warningDelegate(wcea);

                if (wcea.Proceed)
                {
                    postedResult = itemService.UpdateItem(item);
                }
            }

            return postedResult;
        }

        #endregion

        /// <summary>
        /// Used as a key for de-duplicating property and object pairs. Equality is checked
        /// explicitly in ProcessActionValidationResults, not through this struct.
        /// </summary>
        private struct UniqueProperty
        {
            public string PropertyName { get; set; }
            public IUIValidatable UIObject { get; set; }
        }
    }
}
