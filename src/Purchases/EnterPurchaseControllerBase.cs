/*
 * Supplies the shared base for purchase entry controllers: bills, orders, quotes and receive-item
 * events, each paired with a matching template type. On initialisation it reads the entity
 * parameters to decide whether an in-tray document is linked to the purchase. It then updates the
 * linked-document container and loads that document's thumbnail on a background task, applying the
 * result on a captured scheduler. Saving goes through the normal base save, or in edit-template
 * mode writes the event back into its template. Afterwards the saved id, card, UID, event id and
 * layout are kept for callers. It also clones a purchase record into another form type by
 * reflection, guided by clone tags, and exposes preference-derived flags, the selected supplier
 * card and session-stored last-used values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Files.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.AddressData;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.Lookup;
using VALNEVIK.Huxley.UI.Model.Facades.Register;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using DocumentAction = VALNEVIK.Huxley.API.Enums.DocumentAction;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Controllers.Purchases;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Generic over the business service and object, the UI entity list and entity, and a template
    /// service with its template object. Subclasses must supply CopyEventToTemplate,
    /// CreateEventFromTemplate and CreateTemplateFromEvent, which the template-mode save, load and
    /// validation paths here depend on.
    /// </summary>
    public abstract class
        EnterPurchasesControllerBase<IServ, IBusObj, UIEntList, UIEnt, TIServTemplate, TIBusObjTemplate>
        : BaseControllerRootEntity<IServ, IBusObj, UIEntList, UIEnt>, IPurchasesControllerBase, IPurchasesControllerPrint, IDoInTrayUnlink
        where IServ : class, IBusinessObjectService<IBusObj>
        where IBusObj : class, IAggregateRoot
        where UIEntList : class, IUIEntityList<UIEnt, IBusObj>
        where UIEnt : class, IUIEntity<IBusObj>
        where TIServTemplate :class, IBusinessObjectService<TIBusObjTemplate>
        where TIBusObjTemplate : class, IAggregateRoot
    {
        /// <summary>
        /// Being a static field of a generic class, there is one logger per closed generic type.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The thumbnail continuation runs on this scheduler so it can update InTrayDocument and
        /// call FnNotify. The single-argument constructor captures it from the current
        /// synchronization context, which throws if the constructing thread has none.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;
        /// <summary>
        /// Used here only to turn a thumbnail URI into an image in
        /// LoadInTrayDocumentThumbnailInBackground.
        /// </summary>
        private readonly ISmartBillsHelper _smartBillsHelper;
        protected readonly IMessageBoxAlert MessageBoxAlert;

        /// <summary>
        /// These saved-* fields are filled by SetSavedInfo after a save and by
        /// OnProcessContainerSuccess. They are read back through SavedId, SavedUid, SavedCardId,
        /// SavedEventId and SavedLayoutType.
        /// </summary>
        protected bool _isConverted;
        protected int _savedId;
        protected Guid _savedUid;
        protected int _savedCardId;
        protected string _savedEventId;
        protected LayoutType _savedLayoutType;

        /// <summary>
        /// Conversion flags are set by subclasses. _isConvertedFromQuote only counts when
        /// _isConverted is also true, as IsConvertedFromQuote combines them.
        /// </summary>
        protected bool _isConvertedFromQuote;
        protected bool _isConvertedFromPurchaseOrderToReceiveItem;
        protected bool _isCreatedFromSaleOrItem;
        protected decimal _originalBalanceDue;

        /// <summary>
        /// Cached supplier card, refreshed and reconciled each time SelectedCard is read;
        /// IsCardSelected reads this field directly without refreshing it.
        /// </summary>
        protected UISupplier _selectedCard;

        /// <summary>
        /// Given a fresh PreFillFieldIndicatorState by the constructor, so it starts non-null.
        /// </summary>
        public IPreFillFieldIndicatorState PreFillFieldIndicatorState { get; set; }

        /// <summary>
        /// Null when the context is not the concrete EnterPurchaseContext;
        /// OnProcessContainerSuccess dereferences it without a check, so it needs the concrete
        /// type.
        /// </summary>
        protected EnterPurchaseContext EnterPurchaseContext => Context as EnterPurchaseContext;

        /// <summary>
        /// The document shown in the in-tray drawer. LoadInTrayDocumentThumbnailInBackground reads
        /// its DocumentId and later replaces its SourceImage, so it must be assigned before that
        /// method is called.
        /// </summary>
        public UIDocument InTrayDocument { get; set; }

        protected virtual void OnViewClosing()
        {
        }

        /// <summary>
        /// Public entry point for the view; subclasses hook in by overriding OnViewClosing.
        /// </summary>
        public void ViewClosing()
        {
            OnViewClosing();
        }

        /// <summary>
        /// Default unlink hooks do nothing and report false, meaning nothing was unlinked;
        /// controllers that support in-tray links override them.
        /// </summary>
        public virtual bool UnlinkDocument()
        {
            return false;
        }

        public virtual void UnlinkAll()
        {
        }

        public virtual bool DoUnlink(ILinkedDocument document)
        {
            return false;
        }

        /// <summary>
        /// Sends a Linked notification with no payload, unlike the initialisation paths, which
        /// include the linked-document count.
        /// </summary>
        protected static void FireInTrayRefreshListNotification()
        {
            UIContext.FireInTrayNotification(InTrayNotificationType.Linked);
        }

        public virtual void ProcessDocumentsAfterRecord()
        {
        }

        /// <summary>
        /// Chains to the full constructor with a new SmartBillsHelper and the scheduler of the
        /// calling thread's synchronization context.
        /// </summary>
        protected EnterPurchasesControllerBase(IMessageBoxAlert messageBoxAlert)
            : this(messageBoxAlert, new SmartBillsHelper(), TaskScheduler.FromCurrentSynchronizationContext())
        {
        }

        //PPS-7017 - Set default for "Save Purchase Order Receive Item" to Save
        //         - it gets changed on receive item processing
        //         - if needed, so easier to set default value here and a place to get it from for all sub classes
        protected SavePurchaseOrderReceiveItem _savePurchaseOrderReceiveItem = SavePurchaseOrderReceiveItem.Save;

        /// <summary>
        /// All three dependencies are required; a null argument throws ArgumentNullException before
        /// any state is set.
        /// </summary>
        protected EnterPurchasesControllerBase(IMessageBoxAlert messageBoxAlert, ISmartBillsHelper smartBillsHelper, TaskScheduler taskScheduler)
        {
            MessageBoxAlert = messageBoxAlert ?? throw new ArgumentNullException(nameof(messageBoxAlert));
            _smartBillsHelper = smartBillsHelper ?? throw new ArgumentNullException(nameof(smartBillsHelper));
            _taskScheduler = taskScheduler ?? throw new ArgumentNullException(nameof(taskScheduler));
            PreFillFieldIndicatorState = new PreFillFieldIndicatorState();
        }


        /// <summary>
        /// Only ever set to true here, through SetPurchaseTypeChanged; nothing in this class clears
        /// it again.
        /// </summary>
        protected bool PurchaseTypeChanged { get; set; } = false;

        public void SetPurchaseTypeChanged()
        {
            PurchaseTypeChanged = true;
        }

        #region IPurchasesControllerBase Members

        /// <summary>
        /// Hides the base Context with the purchase interface; the explicit cast throws
        /// InvalidCastException if the base context does not implement IEnterPurchaseContext.
        /// </summary>
        public IEnterPurchaseContext Context => (IEnterPurchaseContext) base.Context;

        public virtual bool HasReceivedAtleastOneItem  => false;

        /// <summary>
        /// Returns null by default; OnAfterInitializedController copes with a null container in its
        /// no-parameter and one-parameter paths.
        /// </summary>
        public virtual IConveyLinkedDocumentsContainer GetLinkedDocumentConveyingContainer() => null;

        public IConveyLinkedDocumentsContainer LinkedDocumentContainer { get; set; }

        /// <summary>
        /// Chooses a path by the number of entity parameters. With none, it loads any existing
        /// linked document into the drawer. With one, it only fetches the container. With two,
        /// parameter index 1 is a newly supplied in-tray document to link. With more than two,
        /// nothing further is done.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            if (this.EntInfo.Parameters == null || !this.EntInfo.Parameters.Any())
            {
                this.LinkedDocumentContainer = this.GetLinkedDocumentConveyingContainer();
                if (this.LinkedDocumentContainer?.LinkedDocument == null)
                    return;

                // Selects the entry in LinkedDocuments whose string DocumentId matches the primary
                // linked document's GUID. It starts with a spinner image until the background
                // thumbnail load replaces it.
                this.InTrayDocument = new UIDocument(this.LinkedDocumentContainer.LinkedDocuments.First(d => 
                    d.DocumentId == this.LinkedDocumentContainer.LinkedDocument.DocumentId.ToString()))
                    { SourceImage = Resources.Resources.Spinner_WhiteBackground };
                LoadInTrayDocumentThumbnailInBackground(this.LinkedDocumentContainer);

                // Tells the in-tray UI how many documents are linked; every notification in this
                // class uses the relationship key "BillUID".
                UIContext.FireInTrayNotification(InTrayNotificationType.Linked,
                    new InTrayNotification
                    {
                        Count = this.LinkedDocumentContainer.LinkedDocuments.Length,
                        Relationship = new AttachmentRelationship { Key = "BillUID" }
                    });

                return;
            }

            //This will only ever be invoked with the initial load of the view, so should only ever occur once per view load cycle
            //if it is a new bill being loaded and the original attachment had existing links, we want to retrieve the these and 
            //include it with the new bill 
            if (this.EntInfo.Parameters.Length < 2)
            {
                this.LinkedDocumentContainer = this.GetLinkedDocumentConveyingContainer();
                return;
            }

            if (this.EntInfo.Parameters.Length == 2)
            {
                // Index 1 is read as a UIDocument; a null value means there is nothing to link, so
                // the view loads without a new link.
                var supplied = this.EntInfo.GetParameter<UIDocument>(1);
                if (supplied == null)
                {
                    return;
                }

                HandleNewLink(supplied);
            }
        }

        /// <summary>
        /// Registers the supplied document with the context first, then re-fetches the container so
        /// it reflects that link. If the purchase had no primary document, the new one becomes the
        /// primary and only document and the supplied UIDocument is shown as is. Otherwise the new
        /// one is recorded as LastLinkedDocument, and the drawer shows the existing primary with a
        /// spinner while its thumbnail loads. Both paths mark DidLinkDocument and send a Linked
        /// notification with the count.
        /// </summary>
        private void HandleNewLink(UIDocument supplied)
        {
            var newlyAdded = GetLinkedDocument(supplied.Source);
            Context.LinkDocument(newlyAdded);

            this.LinkedDocumentContainer = this.GetLinkedDocumentConveyingContainer();
            if (this.LinkedDocumentContainer.LinkedDocument == null)
            {
                this.LinkedDocumentContainer.LinkedDocument = newlyAdded;
                this.LinkedDocumentContainer.LinkedDocuments = new IDocument[]
                {
                    newlyAdded.Document
                };
                this.InTrayDocument = supplied;
            }
            else
            {
                this.LinkedDocumentContainer.LastLinkedDocument = newlyAdded;

                this.InTrayDocument = new UIDocument(this.LinkedDocumentContainer.LinkedDocument.Document)
                    { SourceImage = Resources.Resources.Spinner_WhiteBackground };
                LoadInTrayDocumentThumbnailInBackground(this.LinkedDocumentContainer);
            }

            this.LinkedDocumentContainer.DidLinkDocument = true;

            UIContext.FireInTrayNotification(InTrayNotificationType.Linked,
                new InTrayNotification
                {
                    Count = this.LinkedDocumentContainer.LinkedDocuments.Length,
                    Relationship = new AttachmentRelationship { Key = "BillUID" }
                });
        }

        /// <summary>
        /// Builds a linked-document record for a bill from an in-tray document, returning null for
        /// a null document.
        /// </summary>
        protected virtual ILinkedDocument GetLinkedDocument(IDocument document)
        {
            if (document == null)
            {
                return null;
            }

            var ld = ARLiveDynamicType<ILinkedDocument>.NewInstance();
            try
            {
                // Any exception while reading DataRecord is swallowed, leaving BusinessEventId
                // unassigned; a record with no Id gives 0.
                ld.BusinessEventId = this.DataRecord?.Id ?? 0;
            }
            catch
            {
            }
            // Guid.Parse throws FormatException when DocumentId is not a GUID string; a null
            // DocumentId is replaced before parsing.
            ld.DocumentId = Guid.Parse(document.DocumentId ?? Guid.Empty.ToString());
            ld.Document = document;
            ld.DocType = InTrayDocumentType.Bill;

            return ld;
        }

        /// <summary>
        /// Runs in two stages. The first task finds a thumbnail URI, taken from the container's
        /// primary document or else from the context's metadata for InTrayDocument.DocumentId, and
        /// fetches the image. The continuation, on _taskScheduler, puts the image on InTrayDocument
        /// and calls FnNotify. A null result at either stage leaves the spinner image in place.
        /// </summary>
        protected void LoadInTrayDocumentThumbnailInBackground(IConveyLinkedDocumentsContainer container)
        {
            Task.Factory
                .StartNew(() =>
                {
                    try
                    {
                        var thumbnailUri =
                            container.LinkedDocument?.Document?.ThumbnailUri ??
                            Context.GetDocumentMetadata(this.InTrayDocument.DocumentId)?.ThumbnailUri;
                        if (thumbnailUri == null)
                        {
                            return null;
                        }

                        var thumbnailUris = new List<string> { thumbnailUri };
                        var defaultPageBackgrounds =
                            _smartBillsHelper.GetImageThumbnails(thumbnailUris);
                        // GetImageThumbnails returns a dictionary keyed by URI; a missing key
                        // throws KeyNotFoundException, which the catch below turns into a logged
                        // null.
                        return defaultPageBackgrounds[thumbnailUri];
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged at information level and yield null, so a missing
                        // thumbnail never reaches the user as an error.
                        Logger.InformationException(ex);
                        return null;  //We can fail silently
                    }
                })
                .ContinueWith(x =>
                {
                    // x.Result rethrows any fault from the first task, so this try also covers
                    // failures that escaped it.
                    try
                    {
						//This causes the picturebox refresh in the ui inbox drawer
	                    var thumbnail = x.Result;
						if(thumbnail == null)
							return;
						
                        InTrayDocument.SourceImage = thumbnail;

                        // The notify callback is optional; when set, it lets the view refresh
                        // after the image changes.
                        FnNotify?.Invoke();
                    }
                    catch(Exception ex)
                    {
                        Logger.InformationException(ex);
                    }
                }, _taskScheduler);
        }

        /// <summary>
        /// Optional callback, invoked on _taskScheduler after a thumbnail is assigned.
        /// </summary>
        protected Action FnNotify { get; set; }

        /// <summary>
        /// Objects that are not UIEnt are ignored. The first delete returns validation warnings
        /// when it fails. Those warnings are raised through OnDeleteWarningsRaised; if the handler
        /// sets Proceed, the item is deleted again ignoring warnings, otherwise a user-cancelled
        /// exception aborts the delete. Only the first call's result is stored in IsDeleted here.
        /// </summary>
        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var uiEnt = objectToDelete as UIEnt;
            if (uiEnt == null) return;
            IEnumerable<IValidationResult> validationResults;
            IsDeleted = ObjectService.DeleteItem(uiEnt.Id, out validationResults);
            if (IsDeleted) return;
            var e = new WarningsConfirmationEventArgs(validationResults);
            OnDeleteWarningsRaised(e);

            if (e.Proceed)
                ObjectService.DeleteItem(uiEnt.Id); //proceed, by ignoring returned warnings
            else
                throw new HuxleyUIException(UIExceptionCode.BizException_UserCancelledDeleteByWarning);
        }

        /// <summary>
        /// Marks the controller as deleted whenever this hook runs, including after the second,
        /// warning-ignoring delete above.
        /// </summary>
        protected override void OnAfterDeleteItem()
        {
            IsDeleted = true;
        }

        #region TimerBilling

        /// <summary>
        /// In edit-template mode there is no stored event to load, so the record is built fresh
        /// from the template being edited.
        /// </summary>
        public override IBusObj GetDataObject()
        {
            if(IsInEditTemplateMode)
                return CreateEventFromTemplate(TemplateOfEditTemplateSource);
            return base.GetDataObject();
        }

        /// <summary>
        /// In edit-template mode the edited event is copied into the template and the template is
        /// updated through the template service. The same object is returned, and no purchase is
        /// saved. A non-IBusObj argument returns null and saves nothing.
        /// </summary>
        protected override object SaveChangesPerformSave(object objectToSave)
        {
            if (IsInEditTemplateMode)
            {
                var businessObject = objectToSave as IBusObj;
                if (businessObject == null)
                {
                    return null;
                }

                CopyEventToTemplate(businessObject, TemplateOfEditTemplateSource);
                TemplateService.UpdateItem(TemplateOfEditTemplateSource);
                return objectToSave;
            }

            return base.SaveChangesPerformSave(objectToSave);
        }

        protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
        {
            base.SaveChangesPostPerformSave(uiObjectToSave, savedObject);
            // Runs after the base post-save so the recorded ids describe the object that was just
            // saved.
            SetSavedInfo(savedObject);
        }

        /// <summary>
        /// After a container-based save, the identifiers come from the context rather than the
        /// saved object. In template mode the event id comes from EventIdRead instead.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            _savedId = EnterPurchaseContext.SavedId;
            _savedCardId = EnterPurchaseContext.SavedCardId;
            _savedUid = EnterPurchaseContext.SavedPurchaseUid;
            _savedEventId = IsInEditTemplateMode ? EventIdRead :EnterPurchaseContext.SavedEventId;
            _savedLayoutType = GetCurrentLayoutType();
        }

        public abstract void CopyEventToTemplate(IBusObj evt, TIBusObjTemplate template);

        #endregion

      

        /// <summary>
        /// Outside template mode the saved object is tested against event, order and quote
        /// interfaces in that order, and a later match overwrites an earlier one. A null UID
        /// becomes Guid.Empty and a null CardId becomes 0. If nothing matches, the previous saved
        /// values stay. In template mode the UID is cleared, id and card come from the template
        /// being edited, and the event id comes from EventIdRead. The layout type is recorded in
        /// both modes.
        /// </summary>
        protected void SetSavedInfo(object savedObject)
        {
            if (!IsInEditTemplateMode)
            {
                var data = savedObject as IPurchaseEvent;
                if (data != null)
                {
                    _savedUid = data.UID ?? Guid.Empty;
                    _savedId = data.Id;
                    _savedCardId = data.CardId ?? 0;
                    _savedEventId = data.EventId;
                }

                var order = savedObject as IPurchaseOrder;
                if (order != null)
                {
                    _savedUid = order.UID ?? Guid.Empty;
                    _savedId = order.Id;
                    _savedCardId = order.CardId ?? 0;
                    _savedEventId = order.EventId;
                }

                var quote = savedObject as IPurchaseQuote;
                if (quote != null)
                {
                    _savedUid = quote.UID ?? Guid.Empty;
                    _savedId = quote.Id;
                    _savedCardId = quote.CardId ?? 0;
                    _savedEventId = quote.EventId;
                }
            }
            else
            {
                var template = TemplateOfEditTemplateSource as IPurchaseEventTemplate;
                _savedUid = Guid.Empty;
                if (template != null)
                {
                    _savedId = template.Id;
                    _savedCardId = template.CardId ?? 0;
                    _savedEventId = EventIdRead;
                }
                var orderTemplate = TemplateOfEditTemplateSource as IPurchaseOrderTemplate;
                if (orderTemplate != null)
                {
                    _savedId = orderTemplate.Id;
                    _savedCardId = orderTemplate.CardId ?? 0;
                    _savedEventId = EventIdRead;
                }
                var quoteTemplate = TemplateOfEditTemplateSource as IPurchaseQuoteTemplate;
                if (quoteTemplate != null)
                {
                    _savedId = quoteTemplate.Id;
                    _savedCardId = quoteTemplate.CardId ?? 0;
                    _savedEventId = EventIdRead;
                }
            }
            _savedLayoutType = GetCurrentLayoutType();
        }

        /// <summary>
        /// Zero outside template mode or when no template is loaded.
        /// </summary>
        public int EditTemplateId => IsInEditTemplateMode && TemplateOfEditTemplateSource!=null ? TemplateOfEditTemplateSource.Id : 0;

        public string SupplierFormName
        {
            get
            {
                // Reading SelectedCard may load the supplier through the card service, so this
                // getter is not free.
                if (SelectedCard != null)
                    return SelectedCard.BuyingDetails.PrintedForm;
                return null;
            }
        }

        public virtual bool TransactionsCantBeChanged => false;

        public virtual bool OrderCantBeChanged => false;

        /// <summary>
        /// A purchase in reversal mode, converted, opened for edit, marked MustExitOnSave or loaded
        /// from the sales register always closes on record. Otherwise a new purchase closes only
        /// when an in-tray document is attached. For example, a new bill with load action Unknown
        /// and no InTrayDocument returns false, so the view stays open for the next entry.
        /// </summary>
        public bool CloseOnRecord
        {
            get
            {
                if (!InReversalMode && !IsConverted)
                {
                    if (EntInfo.Mode != EditMode.Edit && !MustExitOnSave)
                    {
                        if (PurchasesLoadAction != PurchasesLoadActionParameter.LoadFromSalesRegister)
                            return InTrayDocument != null;
                    }
                    return true;
                }
                return true;
            }
        }

        public bool IsDeleted { get; private set; }

        public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;

        /// <summary>
        /// False for any product other than ARL. When a record is loaded and the container already
        /// holds IsMultiLocationExists, that cached answer is used. Otherwise the location service
        /// is asked on each read.
        /// </summary>
        public bool UseMultiLocation
        {
            get
            {
                if (Context.ProductProfile.ProductCode != ProductCode.ARL)
                {
                    return false;
                }

                if (DataRecord != null && 
                    EnterPurchaseContext != null && 
                    EnterPurchaseContext.GetContainerObject().IsMultiLocationExists.HasValue)
                {
                    return EnterPurchaseContext.GetContainerObject().IsMultiLocationExists.Value;
                }

                return Context.CreateService<IPresentationLocationService>().IsMultiLocation();
            }
        }

        public bool SearchAccountsByName
        {
            get
            {
                if (UserPreferences == null)
                    return false;
                return UserPreferences.SearchAccountsByName;
            }
        }

        public bool SearchItemsByName
        {
            get
            {
                if (UserPreferences == null)
                    return false;
                return UserPreferences.SearchItemsByName;
            }
        }

        /// <summary>
        /// Company name, a line break, then the address; an empty string when the context has no
        /// company.
        /// </summary>
        public string CompanyAddress
        {
            get
            {
                if (Context.Company == null) return "";
                var sb = new System.Text.StringBuilder(Context.Company.CompanyName);
                sb.AppendLine("");
                sb.Append(Context.Company.Address);
                return sb.ToString();
            }

        }

        public bool WarnTransNoJobAssigned
        {
            get
            {
                if (CompanyPreferences == null)
                    return false;
                return CompanyPreferences.WarnTransactionNoJobAssigned;
            }
        }

        public bool WarnVendorHasNoABN
        {
            get
            {
                if (CompanyPreferences == null) return false;
                // The vendor-without-ABN warning applies only in the AU compliance region, and
                // only when the preference is on.
                return Context.ProductProfile.ComplianceRegion == ComplianceRegion.AU &&
                       CompanyPreferences.WarnVendorHasNoABN;
            }
        }

        public bool ShowCurrency
        {
            get
            {
                if (CompanyPreferences == null)
                    return false;
                return CompanyPreferences.UseMultiCurrency2;
            }
        }

        public bool RequiredCategory
        {
            get
            {
                if (CompanyPreferences == null)
                    return false;
                return CompanyPreferences.TrackCategories;
            }
        }

        public IUIPurchaseRegister PurchaseRegister => DataRecord as IUIPurchaseRegister;

        public bool InReversalMode { get; set; }

        public virtual bool IsConverted => _isConverted;

        public virtual int SavedId => _savedId;

        public virtual Guid SavedUid => _savedUid;

        public virtual int SavedCardId => _savedCardId;

        public virtual string SavedEventId => _savedEventId;

        public LayoutType SavedLayoutType => _savedLayoutType;

        #region TimerBilling

        public virtual FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.Invoice;

        #endregion

        /// <summary>
        /// True only when the purchase was converted at all and the conversion came from a quote.
        /// </summary>
        public virtual bool IsConvertedFromQuote => _isConverted && _isConvertedFromQuote;

        public virtual bool IsConvertedFromPurchaseOrderToReceiveItem => _isConvertedFromPurchaseOrderToReceiveItem;

        public SavePurchaseOrderReceiveItem SavePurchaseOrderReceiveItem 
        {
            get =>_savePurchaseOrderReceiveItem;
            set => _savePurchaseOrderReceiveItem = value;
        }

        public virtual bool IsCreatedFromSaleOrItem => _isCreatedFromSaleOrItem;

        /// <summary>
        /// The setter is internal, so only code in the same assembly can record the balance due
        /// before edits.
        /// </summary>
        public virtual decimal OriginalBalanceDue
        {
            get => _originalBalanceDue;
            internal set => _originalBalanceDue = value;
        }

        /// <summary>
        /// True only when lock periods are on, a lock date is set, and the lock date's calendar
        /// date is later than DateOccurred. A purchase dated the day before the lock date is
        /// locked. One dated at midnight on the lock date compares equal, so it is not locked.
        /// </summary>
        public bool IsDateOccurredInLockPeriod
        {
            get
            {
                var isLockDateTransaction = false;

                if (CompanyPreferences != null && PurchaseRegister != null && PurchaseRegister.DateOccurred != null)
                {
                    if (CompanyPreferences.LockPeriods)
                    {
                        isLockDateTransaction = (CompanyPreferences.LockDate != null &&
                                                 CompanyPreferences.LockDate.Value.Date.CompareTo(PurchaseRegister.DateOccurred) > 0);
                    }
                }

                return isLockDateTransaction;
            }
        }

        public bool IsInRecurringMode { get; set; }

        public bool MustExitOnSave { get; set; }

        public bool IsInEditTemplateMode { get; set; }

        public IScheduleList EditTemplateSource { get; protected set; }

        public virtual PurchasesLoadActionParameter PurchasesLoadAction => PurchasesLoadActionParameter.Unknown;

        public virtual bool IsHybridLayout => false;

        public IScheduleList RecurringSource { get; protected set; }

        #region TimerBilling

        protected bool LoadRecurringOnGetNewItem { get; set; }

        /// <summary>
        /// The template being edited in edit-template mode; GetDataObject, SaveChangesPerformSave,
        /// SetSavedInfo and EditTemplateId all read it.
        /// </summary>
        protected TIBusObjTemplate TemplateOfEditTemplateSource { get; set; }

        /// <summary>
        /// Resolved from the context on every access instead of being stored.
        /// </summary>
        protected TIServTemplate TemplateService => Context.CreateService<TIServTemplate>();

        #endregion

        /// <summary>
        /// Defaults to Item; the result drives IsFreightLineRequired and is recorded as the saved
        /// layout type.
        /// </summary>
        public virtual LayoutType GetCurrentLayoutType()
        {
            return LayoutType.Item;
        }

        public virtual IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            return null;
        }

        public void ResetPurchaseEntry()
        {
            ResetData();
            InReversalMode = false;
        }

        /// <summary>
        /// The original record must be read before ResetPurchaseEntry replaces the data, so it can
        /// still be passed to OnAfterReversal once reversal mode is on.
        /// </summary>
        public void LoadReversal()
        {
            var origData = GetDataRecord();

            ResetPurchaseEntry();
            InReversalMode = true;

            OnAfterReversal(origData);
        }

        public virtual void OnAfterReversal(IUIObject originalDataRecord)
        {
        }

        #region IPurchasesControllerPrint Members

        public virtual IEnumerable<IUIValidationResult> GetValidationResults()
{
    return null;
}

        #endregion

        /// <summary>
        /// Checks bill, order and quote UI records in that order; any other record type reports not
        /// dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                var uiEvent = DataRecord as UIPurchaseEvent;
                if (uiEvent != null)
                {
                    return uiEvent.IsDirty;
                }
                var uiOrder = DataRecord as UIPurchaseOrder;
                if (uiOrder != null)
                {
                    return uiOrder.IsDirty;
                }
                var uiQuote = DataRecord as UIPurchaseQuote;
                if (uiQuote != null)
                {
                    return uiQuote.IsDirty;
                }
                return false;
            }
        }

        public virtual bool HasPayments()
        {
            return false;
        }

        /// <summary>
        /// New business objects always allow currency edits; existing ones do only while their
        /// transactions can still be changed.
        /// </summary>
        public virtual bool CurrencyAndExchangeRateAreEditable
        {
            get { return GetBusinessObject().IsNew || !TransactionsCantBeChanged; }
        }

        public virtual bool HasReceivedAtLeastOneItem
        {
            get { return false; }
        }

        /// <summary>
        /// Only updates the container; the next read of SelectedCard picks up the change through
        /// the container's SelectedSupplier.
        /// </summary>
        public void SetSelectedCard(int cardId)
        {
            Context.UpdateContainerWithSelectedCardInfo(cardId);
        }
        /// <summary>
        /// Loading purchase, of type base controller, from sales is only using bank deposit,
        /// so no need to implementation in base controller
        /// </summary>
        public virtual void SetDefaultValuesForCard()
        {
        }

        /// <summary>
        /// One pair per enum value, in the order Enum.GetValues returns them, with text localised
        /// for the product profile.
        /// </summary>
        public List<KeyValuePair<AddressNamesPurchase, string>> GetAddressNamesList()
        {
            var addressNamesList = new List<KeyValuePair<AddressNamesPurchase, string>>();
            foreach (AddressNamesPurchase addressName in Enum.GetValues(typeof(AddressNamesPurchase)))
            {
                addressNamesList.Add(new KeyValuePair<AddressNamesPurchase, string>(addressName, addressName.GetLocalisedText(ProductProfile)));
            }
            return addressNamesList;
        }

        /// <summary>
        /// Built the same way as the address list, from every UIDocumentAction value.
        /// </summary>
        public List<KeyValuePair<UIDocumentAction, string>> GetDeliveryTypeList()
        {
            var deliveryTypeList = new List<KeyValuePair<UIDocumentAction, string>>();
            foreach (UIDocumentAction deliveryMethod in Enum.GetValues(typeof(UIDocumentAction)))
            {
                deliveryTypeList.Add(new KeyValuePair<UIDocumentAction, string>(deliveryMethod, deliveryMethod.GetLocalisedText(ProductProfile)));
            }
            return deliveryTypeList;
        }

        /// <summary>
        /// Zero unless a subclass overrides GetLineCount.
        /// </summary>
        public int EventLineCount => GetLineCount();

        protected virtual int GetLineCount()
        {
            return 0;
        }

        public virtual void ResetItemLineLocation(int deletedRecordId)
        {
        }

        /// <summary>
        /// Relies on ItemsToReceive, which is zero by default, so this is false unless a subclass
        /// counts items.
        /// </summary>
        public bool HaveItemsToReceive => ItemsToReceive() > 0;
        protected virtual decimal ItemsToReceive()
        {
            return 0;
        }

        public virtual void SetLayoutType(LayoutType layoutType, bool copyLines)
        {

        }

        public virtual decimal GetPurchaseAmount()
        {
            return 0;
        }

        public virtual decimal GetPurchaseBalanceDue()
        {
            return 0;
        }

        public virtual decimal GetPurchaseTaxTotal()
        {
            return 0;
        }

        public virtual void AddLine(object currentRow)
        {
        }

        public virtual void AddHeaderLine(object currentRow)
        {
        }

        public virtual void AddSubTotalLine(object currentRow)
        {
        }
        /// <summary>
        /// Add New Line for the given Enter Purchase - Line Type 
        /// </summary>
        /// <param name="lineType"></param>
        /// <returns>Interface IUIEnterPurchasesLineBase</returns>
        public virtual IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType)
        {
            return null;
        }

        /// <summary>
        /// Reads only the cached field, so it can lag behind SelectedCard until that getter has
        /// been read.
        /// </summary>
        public bool IsCardSelected => _selectedCard != null;

        /// <summary>
        /// First, a supplier chosen in the container replaces the cache. If the cache is still
        /// empty, the card is loaded from the record's CardId. Then, if the cached card's Id
        /// differs from the record's CardId, the cache is cleared or reloaded from the record. A
        /// missing CardId compares as int.MinValue, so any card differs from it. For example,
        /// cached card 5 against record CardId 8 reloads card 8, except in a test context, which
        /// keeps card 5.
        /// </summary>
        public UISupplier SelectedCard
        {
            get
            {
                var container = Context.GetContainerObject();
                if(container?.SelectedSupplier != null)
                    _selectedCard = GetCard(container.SelectedSupplier);

                if (_selectedCard == null)
                {
                    // If user has selected the card but not proceed to continue on TT,
                    // "selectedCard" is not cleared. Will check if it still matches with DataRecord's CardID
                    // If not, we set it as null
                    if (PurchaseRegister.CardId.HasValue)
                    {
                        _selectedCard = GetCard(PurchaseRegister.CardId.GetValueOrDefault());
                    }
                }

                if (_selectedCard != null)
                {
                    if (_selectedCard.Id != PurchaseRegister.CardId.GetValueOrDefault(int.MinValue))
                    {
                        if (Context.IsATest)
                        {
                            return _selectedCard;
                        }

                        if (PurchaseRegister.CardId.HasValue == false)
                        {
                            _selectedCard = null;
                        }
                        else
                        {
                            _selectedCard = GetCard(PurchaseRegister.CardId.GetValueOrDefault());
                        }
                    }
                }
                return _selectedCard;
            }
        }

        /// <summary>
        /// Loads the card by id and casts it to ISupplier, so a card that is not a supplier yields
        /// null before the UI model is built.
        /// </summary>
        private UISupplier GetCard(int id)
        {
            var card = Context.CreateService<ICardService>().GetItemById(id) as ISupplier;
            return GetCard(card);
        }

        private UISupplier GetCard(ISupplier card)
        {
            var uiCard = this.ConstructUIModel<ISupplier, UISupplier>(card);
            SetupUIModel(uiCard);
            return uiCard;
        }

        /// <summary>
        /// Header and subtotal lines are never empty. Bill, quote and order financial lines are
        /// empty while they have no account. Every other row, including item lines, counts as not
        /// empty.
        /// </summary>
        public virtual bool IsLineEmpty(object currentRow)
        {
            if (currentRow is UIPurchaseEventSubTotalLine || currentRow is UIPurchaseEventHeaderLine ||
                currentRow is UIPurchaseOrderSubTotalLine || currentRow is UIPurchaseOrderHeaderLine ||
                currentRow is UIPurchaseQuoteSubTotalLine || currentRow is UIPurchaseQuoteHeaderLine)
            {
                return false;
            }

            if (currentRow is UIPurchaseEventFinancialLine &&
                ((UIPurchaseEventFinancialLine)currentRow).Account == null)
            {
                return true;
            }
            if (currentRow is UIPurchaseQuoteFinancialLine &&
                ((UIPurchaseQuoteFinancialLine)currentRow).Account == null)
            {
                return true;
            }
            if (currentRow is UIPurchaseOrderFinancialLine &&
                ((UIPurchaseOrderFinancialLine)currentRow).Account == null)
            {
                return true;
            }



            return false;
        }
        /// <summary>
        /// Generic Method for getting the recap parameters Bill/ PO/ PQ
        /// </summary>
        /// <param name="screenCaption"></param>
        /// <returns>array of object [DataRecord, screenCaption]</returns>
        public virtual object[] GetRecapParameters(string screenCaption)
        {
            return new object[] { GetDataRecord(), screenCaption };
        }

        public virtual object[] GetConfirmChequeParameters()
        {
            return null;
        }

        /// <summary>
        /// Only records that implement IUIEnterPurchases are handled. The record is treated as a
        /// UIPurchaseEvent, and each of its financial lines gets the job; other line kinds are left
        /// alone.
        /// </summary>
        public void SetDefaultJobOnLines(UIJobLookup job)
        {
            var out_uiEnterPurchases = this.DataRecord as IUIEnterPurchases;

            if (out_uiEnterPurchases == null)
                return;

            foreach (var line in ((UIPurchaseEvent)out_uiEnterPurchases).Lines)
            {
                var uiPurchaseEventFinancialLine = line as UIPurchaseEventFinancialLine;
                if (uiPurchaseEventFinancialLine != null)
                {
                    uiPurchaseEventFinancialLine.Job = job;
                }
            }
        }

        #region Clone EnterPurchases

        /// <summary>
        /// The loop variable toProperty comes from the source type, and fromProperty is the
        /// same-named property on the destination type. Source properties are visited in clone-tag
        /// order. A value is copied only when the destination property's clone tag allows the
        /// destination form type. Lines are then rebuilt through AddNewLine with the source line's
        /// type. Change notifications and IsCloning stay on for the whole copy, then are switched
        /// back.
        /// </summary>
        public void CloneEnterPurchaseDataRecord(object from)
        {
            IEnumerable<PropertyInfo> properties =
                                OrderByPropertyInfo(from.GetType().GetProperties());
            // Suppression has to be set before the first property write so that the individual
            // sets do not each raise UI change events mid-clone.
            DataRecord.SuppressUIPropertyChanged = true;

            var template = this.DataRecord as IUIEnterPurchases;
            if (template != null)
                template.IsCloning = true;

            var to = this.DataRecord;
            var toType = to.GetType();
            // The form type comes from the destination type and decides which clone-tag flag
            // permits each copy.
            var formType = GetFormTypeFromType(toType); //for cherry pick fields


            foreach (var toProperty in properties)
            {
                if (!toProperty.CanWrite)
                {
                    continue;
                }

                var fromProperty = toType.GetProperty(toProperty.Name);
                if (fromProperty == null || !IsCopyAllowed(fromProperty, formType))
                    continue;

                object value = toProperty.GetValue(from, null);

                // Null string values are written as empty strings, except ForeignCurrencyCode,
                // which keeps null. A null Memo, for instance, becomes an empty string.
                if (value == null && fromProperty.PropertyType == typeof(string) && !string.Equals(toProperty.Name, "ForeignCurrencyCode"))
                {
                    value = "";
                }
                fromProperty.SetValue(to, value, null);
            }

            // Lines are copied only from bill payment, quote and order sources; other source types
            // contribute header properties only.
            var fromPayment = from as UIPurchaseEventPayment;
            if (fromPayment != null)
                foreach (var line in fromPayment.Lines)
                {
                    CloneEnterPurchaseDataRecordLineItem(AddNewLine(line.LineType), line);
                }

            var fromQuote = from as UIPurchaseQuote;
            if (fromQuote != null)
                foreach (var line in fromQuote.Lines)
                {
                    CloneEnterPurchaseDataRecordLineItem(AddNewLine(line.LineType), line);
                }

            // A receive-item event source uses its own line collection; any other order payment is
            // treated as a UIPurchaseOrder for its lines.
            var fromOrder = from as UIPurchaseOrderPayment;
            if (fromOrder != null)
                if (fromOrder is UIPurchaseOrderReceiveItemEvent)
                    foreach (var line in ((UIPurchaseOrderReceiveItemEvent) fromOrder).Lines.Cast<IUIEnterPurchasesLineBase>()
                        )
                    {
                        CloneEnterPurchaseDataRecordLineItem(AddNewLine(line.LineType), line);
                    }
                else
                    foreach (var line in ((UIPurchaseOrder) fromOrder).Lines.Cast<IUIEnterPurchasesLineBase>())
                    {
                        CloneEnterPurchaseDataRecordLineItem(AddNewLine(line.LineType), line);
                    }

            DataRecord.SuppressUIPropertyChanged = false;

            if (template != null)
                template.IsCloning = false;

        }

        /// <summary>
        /// Matches exact runtime types only; any type not listed, including subclasses of those
        /// listed, falls back to Bill.
        /// </summary>
        private EnterPurchasesFormType GetFormTypeFromType(Type toType)
        {
            var type = EnterPurchasesFormType.Bill;
            if(toType == typeof(UIPurchaseEventPayment))
	            type = EnterPurchasesFormType.Bill;
            if(toType == typeof(UIPurchaseQuote))
	            type = EnterPurchasesFormType.Quote;
            if(toType == typeof(UIPurchaseOrderPayment))
	            type = EnterPurchasesFormType.Order;
            if(toType == typeof(UIPurchaseOrderReceiveItemEvent))
	            type = EnterPurchasesFormType.ReceiveItem;

            return type;
        }

        //when cloning templates only copy the required fields we want, because the cloned object
        // may not have all the sub types this object has e.g. we do not want to copy the transaction
        // date from a bill-to-order
        protected void CloneEnterPurchaseDataRecordLineItem(IUIEnterPurchasesLineBase to, IUIEnterPurchasesLineBase from)
        {
            // Description is always copied. Time-billing, item, date and financial fields are
            // copied only when both the new and the source line expose the matching interface.
            // Notifications stay suppressed until the end so each field set does not trigger
            // recalculation.
            to.SuppressUIPropertyChanged = true;
            to.Description = from.Description;

            var recalc = false;

            var timebillingto = to as IUITimeBillingLine;
            if (timebillingto != null)
            {
                var timebillingfrom = from as IUITimeBillingLine;
                if (timebillingfrom != null)
                {
                    timebillingto.Activity = timebillingfrom.Activity;
                    timebillingto.Date = timebillingfrom.Date;
                    timebillingto.UnitCount = timebillingfrom.UnitCount;
                    timebillingto.UnitAmount = timebillingfrom.UnitAmount;
                }
            }

            var financialLine = to as IUIFinancialLine;
            var uiPurchaseItemLine = to as IUIPurchaseItemLine;

            if (uiPurchaseItemLine != null)
            {
                var uiPurchaseLineItemFrom = from as IUIPurchaseItemLine;
                if (uiPurchaseLineItemFrom != null)
                {
                    uiPurchaseItemLine.Item = uiPurchaseLineItemFrom.Item;
                    uiPurchaseItemLine.UnitCount = uiPurchaseLineItemFrom.UnitCount;
                    uiPurchaseItemLine.UnitAmount = uiPurchaseLineItemFrom.UnitAmount;
                    uiPurchaseItemLine.UnitAmountForeign = uiPurchaseLineItemFrom.UnitAmountForeign;
                    uiPurchaseItemLine.PercentDiscount = uiPurchaseLineItemFrom.PercentDiscount;

                    if (!(uiPurchaseLineItemFrom is UIPurchaseQuoteItemLine))// don't copy location if from UIPurchaseQuoteItemLine
                    {
                        uiPurchaseItemLine.Location = uiPurchaseLineItemFrom.Location;
                    }
                    if (financialLine != null)
                    {
                        // Going from a receive-item line to an order line, the amount is
                        // recomputed from units received, or from units ordered when none were
                        // received. With 3 received at 10 each and 20 percent off, the amount is 3
                        // × 10 × 0.8 = 24. With 0 received and 5 ordered it is 5 × 10 × 0.8 = 40.
                        if (from is UIPurchaseOrderReceiveItemEventLine &&
                            to is UIPurchaseOrderItemLine)
                        {
                            if (uiPurchaseLineItemFrom.UnitReceived != 0)
                                financialLine.Amount = uiPurchaseLineItemFrom.UnitReceived * uiPurchaseLineItemFrom.UnitAmount * (1 - uiPurchaseLineItemFrom.PercentDiscount / 100);
                            else
                                financialLine.Amount = uiPurchaseLineItemFrom.UnitCount * uiPurchaseLineItemFrom.UnitAmount * (1 - uiPurchaseLineItemFrom.PercentDiscount / 100);


                            recalc = true;
                        }
                        else if (from is UIPurchaseOrderItemLine &&
                                 to is UIPurchaseOrderReceiveItemEventLine)
                        {
                            financialLine.Amount = uiPurchaseLineItemFrom.UnitReceived * uiPurchaseLineItemFrom.UnitAmount *
                                                   (1 - uiPurchaseLineItemFrom.PercentDiscount / 100);
                            recalc = true;
                        }
                    }
                }
            }

            var dateLine = to as IUIDateLine;
            if (dateLine != null)
            {
                var dateLineFrom = from as IUIDateLine;
                if (dateLineFrom != null)
                {
                    dateLine.Date = dateLineFrom.Date;
                }
            }

            if (financialLine != null)
            {
                var uiPurchaseLineFinancialFrom = from as IUIFinancialLine;
                if (uiPurchaseLineFinancialFrom != null)
                {
                    // An account already on the new line is kept; only an empty account is filled
                    // from the source.
                    if (financialLine.Account == null)
                        financialLine.Account = uiPurchaseLineFinancialFrom.Account;
                    financialLine.IsTaxExclusive = uiPurchaseLineFinancialFrom.IsTaxExclusive;
                    financialLine.TaxCode = uiPurchaseLineFinancialFrom.TaxCode;
                    // Setting recalc above stops the source's amounts from overwriting the
                    // recomputed amount.
                    if (!recalc)
                    {
                        financialLine.Amount = uiPurchaseLineFinancialFrom.Amount;
                        financialLine.AmountForeign = uiPurchaseLineFinancialFrom.AmountForeign;

                    }
                    financialLine.Job = uiPurchaseLineFinancialFrom.Job;
                }
            }

            to.SuppressUIPropertyChanged = false;
        }

        /// <summary>
        /// The property must carry exactly one EnterPurchasesCloneTag, with inherited attributes
        /// not considered. With none or several, nothing is copied. Otherwise the tag's flag for
        /// the destination form type decides.
        /// </summary>
        private static bool IsCopyAllowed(PropertyInfo toProperty, EnterPurchasesFormType type)
        {
            var attributes = toProperty.GetCustomAttributes(typeof(EnterPurchasesCloneTag), false);

            if (attributes.Length != 1)
            {
                return false;
            }

            var cloneTag = (EnterPurchasesCloneTag) attributes[0];

            switch (type)
            {
                case EnterPurchasesFormType.Bill:
                    return cloneTag.ToEvent;
                case EnterPurchasesFormType.Order:
                    return cloneTag.ToOrder;
                case EnterPurchasesFormType.Quote:
                    return cloneTag.ToQuote;
                case EnterPurchasesFormType.ReceiveItem:
                    return cloneTag.ToReceiveItem;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Sort key is the first clone tag's order value; untagged properties get int.MaxValue and
        /// sort last. Because OrderBy is stable, equal keys keep the order GetProperties returned.
        /// </summary>
        private static readonly Func<PropertyInfo, int> _orderByEnterPurchasesCloneTagOrder = propertyInfo =>
            propertyInfo.GetCustomAttributes<EnterPurchasesCloneTag>()
                .OfType<EnterPurchasesCloneTag>()
                .FirstOrDefault()
                ?.order ?? int.MaxValue;
        private static IEnumerable<PropertyInfo> OrderByPropertyInfo(IEnumerable<PropertyInfo> properties)
        {
            return properties.OrderBy(propertyInfo => _orderByEnterPurchasesCloneTagOrder(propertyInfo));
        }

        #endregion

        /// <summary>
        /// Each item line that carries an account gets its item's inventory account as default, or
        /// the buy account when there is none. Lines whose item has neither are skipped. The
        /// freight line then gets the PurchaseFreight default account when one is configured.
        /// </summary>
        protected void ResetDefaultAccountsInLines()
        {
            var enterPurchases = this.DataRecord as IUIEnterPurchases;
            if (enterPurchases == null)
            {
                return;
            }

            foreach (var purchaseLine in enterPurchases.GetLines().OfType<IUIPurchaseItemLine>())
            {
                var financialLine = purchaseLine as IUIFinancialLineAccount;

                if (financialLine == null || purchaseLine.Item == null)
                {
                    continue;
                }

                int? id = purchaseLine.Item.InventoryAccountId ?? purchaseLine.Item.BuyAcctId;
                if (id == null)
                {
                    continue;
                }

                financialLine.SetDefaultAccount(purchaseLine.Item.InventoryAccountId ?? purchaseLine.Item.BuyAcctId);
            }

            var freightLine = enterPurchases.GetFreightLine() as IUIFinancialLineAccount;

            if (freightLine == null)
            {
                return;
            }

            var defaultAccountId = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PurchaseFreight);
            if (defaultAccountId != null)
            {
                freightLine.SetDefaultAccount(defaultAccountId.AccountId);
            }
        }


        #region Get purchase business objects
        /// <summary>
        /// Each of these lookups resolves its service from the context on every call.
        /// </summary>
        protected IPurchaseEvent GetPurchaseEventById(int id)
        {
            return Context.CreateService<IIntPurchaseEventService>().GetItemById(id);
        }

        protected IPurchaseOrder GetPurchaseOrderById(int id)
        {
            return Context.CreateService<IIntPurchaseOrderService>().GetItemById(id);
        }

        protected IPurchaseQuote GetPurchaseQuoteById(int id)
        {
            return Context.CreateService<IIntPurchaseQuoteService>().GetItemById(id);
        }

        protected ISaleOrder GetSaleOrderById(int id)
        {
            return Context.CreateService<IIntSaleOrderService>().GetItemById(id);
        }

        protected ISaleQuote GetSaleQuoteById(int id)
        {
            return Context.CreateService<IIntSaleQuoteService>().GetItemById(id);
        }

        protected IItem GetInventoryItemById(int id)
        {
            return Context.CreateService<IIntItemService>().GetItemById(id);
        }

        #endregion

        /// <summary>
        /// Leaving template mode makes the next GetDataObject and save use the normal purchase
        /// paths instead of the template ones.
        /// </summary>
        public virtual void LoadTemplateAsNewPurchase()
        {
            IsInEditTemplateMode = false;
        }

        public virtual bool HasBackOrderLink => false;

        /// <summary>
        /// Should not be used in business layer!
        /// Only for calling on services which requires for IBusinessObject.
        /// 
        /// Use with caution for developers who want to Copy Business Layer Objects; 
        /// use the helper <see cref="ReflectionService.CopyProperties"/>instead.
        /// Cast using <see cref="IBusinessObject.AsInstanceOf{TType}"/>method.
        /// 
        /// </summary>
        /// <returns>IBusinessObject</returns>
        public IBusinessObject GetBusinessObject()
        {
            // Requires DataRecord to implement IUIObject of the business object type; otherwise
            // the member access after the failed cast throws.
            return (IBusinessObject)(DataRecord as IUIObject<IBusObj>).BusinessObject;
        }

        /// <summary>
        /// Item and hybrid layouts need a freight line; payment, service and any other layout do
        /// not.
        /// </summary>
        protected bool IsFreightLineRequired()
        {
            switch (GetCurrentLayoutType())
            {
                case LayoutType.Hybrid:
                case LayoutType.Item:
                    return true;

                case LayoutType.Payment:
                case LayoutType.Service:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Subclasses supply the event id read from the form; template-mode saves record it as the
        /// saved event id.
        /// </summary>
        public virtual string EventIdRead => "";

        /// <summary>
        /// For getting Validation Results from entire purchase template
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            // Builds a template from the current business object purely to validate it; nothing is
            // saved.
            var template = CreateTemplateFromEvent((DataRecord as IUIObject<IBusObj>).BusinessObject);
            return TemplateService.Validate(template);
        }

        public abstract IBusObj CreateEventFromTemplate(TIBusObjTemplate template);
        public abstract TIBusObjTemplate CreateTemplateFromEvent(IBusObj evt);

        /// <summary>
        /// Keeps track of the last used comment
        /// </summary>
        public string LastUsedComment
        {
            get
            {
                // Kept in the session store, so the value outlives this controller and is shared
                // by purchase views in the same session.
                return this.SessionStore.GetString(StoreKeys.LastUsedCommentPurchase);
            }
            set
            {
                this.SessionStore.SetString(StoreKeys.LastUsedCommentPurchase, value);
            }
        }

        /// <summary>
        /// Keeps track of the last used date
        /// </summary>
        public DateTime LastUsedDateOccurred
        {
            get
            {
                // Falls back to today's client date when nothing has been stored yet.
                return this.SessionStore.GetDateTime(StoreKeys.LastUsedDateOccurredPurchase, DateUtility.TodayForClient());
            }
            set
            {
                this.SessionStore.SetDateTime(StoreKeys.LastUsedDateOccurredPurchase, value);
            }
        }

        /// <summary>
        /// Keeps track of the last selection of Prices are Tax/Price and Tax Inclusive
        /// which should be used to control the new bill/template
        /// </summary>
        public bool LastUsedTaxInclusive
        {
            get
            {
                // Delegates to the shared tax-inclusive helper for purchases, defaulting to true
                // when no value has been stored.
                return EventTaxInclusiveSessionHelper.GetStoredTaxInclusiveValue(this.SessionStore,
                    StoreKeys.LastUsedTaxInclusivePurchase, TaxInclusiveFormType.Purchases, true);
            }
            set
            {
                EventTaxInclusiveSessionHelper.SetStoredTaxInclusiveValue(this.SessionStore,
                    StoreKeys.LastUsedTaxInclusivePurchase, TaxInclusiveFormType.Purchases, value);
            }
        }

        /// <summary>
        /// Method gets the requested template from the action id, as requested
        /// when the action was saved
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns></returns>
        protected TIBusObjTemplate GetTemplateByActionId(int actionId)
        {
            // Throws the entity-deleted exception as soon as either the action or its template is
            // missing, so a successful return always carries a template.
            Action<IAggregateRoot> check = o =>
            {
                if (o == null) throw new HuxleyUIException(UIExceptionCode.BizException_RequestedEntityHasBeenDeleted);
            };

            var action = Context.CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            check(action);

            var template = TemplateService.GetItemById(action.TemplateId);
            check(template);

            return template;
        }

        /// <summary>
        /// Resolves the schedule's action id to its template and builds a new event from it.
        /// </summary>
        protected IBusObj CreateEventFromScheduleList(IScheduleList schedule)
        {
            var template = GetTemplateByActionId(schedule.ActionId);
            if (template == null)
            {
                //The template was deleted and so the action was deleted too
                return default(IBusObj);
            }
            return CreateEventFromTemplate(template);
        }

        public string GetUserPropertyString(string propertyname)
        {
            return this.GetStringUserProperty(propertyname);
        }

        /// <summary>
        /// No-op by default; subclasses that send purchase documents override it.
        /// </summary>
        public virtual void SetDocumentAction(DocumentAction documentAction, int purchaseId)
        {
        }

        /// <summary>
        /// Copies from source to destination the properties on interface of type T
        /// </summary>
        /// <typeparam name="T">the type of interface we want to copy property values between</typeparam>
        /// <param name="destinationObject">the target to retrieve the properties from</param>
        /// <param name="sourceObject">the source of the properties</param>
        public void Copy<T>(object destinationObject, object sourceObject) where T : IDomainObject
        {
            // Returns without copying when T is not an interface. Property lists are gathered from
            // T and from each base interface deriving from IDomainObject, because an interface's
            // GetProperties omits inherited members. Each is matched by name on both runtime
            // types, taking the first match, and copied when the destination is writable and the
            // source readable.
            if (!typeof(T).IsInterface) { return; }
            var destPropertyInfos = destinationObject.GetType().GetProperties();
            var sourcePropertyInfos = sourceObject.GetType().GetProperties();

            List<PropertyInfo> collectionPropertyInfos = new List<PropertyInfo>();
            collectionPropertyInfos.AddRange(typeof(T).GetProperties());
            foreach (var type in typeof(T).GetInterfaces())
            {
                if (!typeof(IDomainObject).IsAssignableFrom(type)) continue;
                collectionPropertyInfos.AddRange(type.GetProperties());
            }

            foreach (var pi in collectionPropertyInfos)
            {
                var destPi = destPropertyInfos.FirstOrDefault(p => p.Name == pi.Name);
                var sourcePi = sourcePropertyInfos.FirstOrDefault(p => p.Name == pi.Name);

                if (destPi != null && sourcePi != null)
                {
                    if (!destPi.CanWrite || !sourcePi.CanRead) continue;

                    destPi.SetValue(destinationObject, sourcePi.GetValue(sourceObject, null), null);
                }
            }
        }

        public int? DefaultPayBillAccountId
        {
            get
            {
                // SingleOrDefault throws InvalidOperationException if more than one PurchaseBank
                // default account is configured; with none, the id is null.
                var payBillLinkedAccount = Context.DefaultAccounts.SingleOrDefault(x => x.SettingType == DefaultAccountSettingType.PurchaseBank);
                return payBillLinkedAccount?.AccountId;
            }
        }

        /// <summary>
        /// When no pay-bill account is linked, this shows an information message and opens the
        /// linked-accounts settings dialog. It then resets the context's cached objects.
        /// </summary>
        public void SetupValidation(IUIViewPresenter uiViewPresenter)
        {
            // Make sure the default "Pay Bill Selected Account" has been set. This account drops A/P.
            if (DefaultPayBillAccountId.HasValue) return;
            this.ProcessBlankLinkedAccounts(Languages.LinkedAccount_NoPurchasePayBillAccount, uiViewPresenter);
        }


        private void ProcessBlankLinkedAccounts(string message, IUIViewPresenter uiViewPresenter)
        {
            MessageBoxAlert.Show(MessageBoxAlertType.Information, message);

            uiViewPresenter.ShowUIViewDialog(UIViewType.Controls_PayAndTaskSettings_ExpenseSettingsGA_LinkedAccountsControl, EntityInfo.Empty);

            ((IUIContext)Context).ResetCachedObjects();
        }

        /// <summary>
        /// When IsTaxReportable is true, then IsTaxReportableEnabled is also true
        /// </summary>
        public virtual bool IsTaxReportable => false;

        /// <summary>
        /// True if should Should show TaxReportable - Reportable GST on Quote,Order,Bill
        /// </summary>
        public virtual bool ShouldShowTaxReportable => false;

        /// <summary>
        /// True if ShouldShowTaxReportable is true and ControlAccount.IsRemittance == true; 
        /// </summary>
        public virtual bool IsTaxReportableEnabled => false;

        public InTrayAction Action { get; set; }

        /// <summary>
        /// Forwards the event to the shared UI event publisher; subclasses may override to add
        /// handling.
        /// </summary>
        public virtual void Publish(IEnterPurchasesPublishEvent publishEvent)
        {
            UIContext.EventPublisher.Publish(publishEvent);
        }

        /// <summary>
        /// Acts only when the DeletePOQuote preference is on and at least four parameters were
        /// passed. Parameter 3 must be a change-quote-to-order or change-quote-to-bill load action.
        /// Parameter 1 then gives the quote id whose open entry view is closed.
        /// </summary>
        public void CloseQuoteViewIfDeleted(IUIViewPresenter viewPresenter)
        {
            if (!Context.CompanyPreferences.DeletePOQuote)
                return;

            if (EntInfo.Parameters == null || EntInfo.Parameters.Length < 4)
                return;

            var loadAction = EntInfo.GetParameter<PurchaseRegisterLoadAction>(3, PurchaseRegisterLoadAction.NoAction);

            if (loadAction != PurchaseRegisterLoadAction.ChangeQuoteToOrder &&
                loadAction != PurchaseRegisterLoadAction.ChangeQuoteToBill)
                return;

            // Close quote entry view if delete purchase order
            int quoteId = EntInfo.GetParameter<int>(1);

            viewPresenter.CloseEntityFormIfOpen(
                UIViewType.Purchases_EnterNewQuote,
                typeof (UIPurchaseQuote),
                quoteId);
        }

        /// <summary>
        /// Records without foreign-currency support are left unchanged; otherwise the model utility
        /// applies the currency id, code and exchange rate.
        /// </summary>
        public virtual void SetCurrency(int? currencyId, string currencyCode, decimal? exchangeRate)
        {
            var uiForeignCurrencyTransaction = this.DataRecord as IUIForeignCurrencyTransaction;

            if (uiForeignCurrencyTransaction is null == false)
                ModelUtils.SetCurrency(uiForeignCurrencyTransaction, currencyId, currencyCode, exchangeRate);
        }

        #endregion

    }
}
