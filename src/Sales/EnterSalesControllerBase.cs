/*
 * Abstract controller behind the enter-sale screens (invoice, order and quote, going by the
 * subclass names matched in AttachmentKey and the form types handled in GetLinkedDocument). It
 * keeps the identifiers of the last saved sale for linked records, fills header defaults when a
 * customer card is chosen, builds reimbursement lines, copies one sale into another through tagged
 * properties, and merges activity slip transactions into the sale. It also links in-tray
 * documents: the controller subscribes to in-tray notifications after initialisation and
 * unsubscribes in Cleanup. Meanwhile LinkedDocumentContainer, InTrayDocument and the FnNotify
 * callback carry the attachment state between linking, notification handling and the background
 * thumbnail load. Subclasses supply the layout, line access, tax-inclusive flag and template
 * conversion through virtual and abstract members, and telemetry is routed through a lazily
 * created tracking helper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Scheduling;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Common;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Base;
using VALNEVIK.Huxley.UI.Framework.Controller;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Generic over the sale's service and aggregate (TService, TBusObj) and over a parallel
    /// template service and aggregate (TIServiceTemplate, TIBusObjTemplate). In edit-template mode
    /// the screen edits a template: GetDataObject turns TemplateOfEditTemplateSource into an event
    /// through the abstract CreateEventFromTemplate. SetSavedInfo likewise reads identifiers from
    /// the template instead of from a saved sale.
    /// </summary>
    public abstract class EnterSalesControllerBase<TService, TBusObj, TUIEntList, TUIEnt, TIServiceTemplate, TIBusObjTemplate> :
        BaseControllerRootEntity<TService, TBusObj, TUIEntList, TUIEnt>, ISalesControllerBase, ISalesControllerPrint, IReceiveInTrayNotification
        where TService : class, IIntBusinessObjectService<TBusObj>
        where TBusObj : class, IAggregateRoot
        where TUIEntList : class, IUIEntityList<TUIEnt, TBusObj>
        where TUIEnt : class, IUIEntity<TBusObj>
        where TIServiceTemplate : class, IBusinessObjectService<TIBusObjTemplate>
        where TIBusObjTemplate : class, IAggregateRoot
    {
        /// <summary>
        /// Shared by all instances of each closed generic type. In this class it only logs the case
        /// where an in-tray notification arrives but DataRecordUID has no value.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shows the layout-change confirmations in SetLayoutType and the missing linked-account
        /// alerts in ProcessBlankLinkedAccounts. The constructor rejects null, so this field is
        /// never null after construction.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Lazy, so the attachment tracking helper is only built on the first telemetry call. Its
        /// form-type delegate reads Context.SaleFormType each time the helper calls it, not once
        /// when the controller is constructed.
        /// </summary>
        private readonly Lazy<IAttachmentTrackingHelper> _trackingHelper;
        /// <summary>
        /// Set by OnAfterDeleteItem and read through IsDeleted. Nothing in this class clears it
        /// again.
        /// </summary>
        private bool _isDeleted;
        /// <summary>
        /// Cache behind SelectedCard. It is rebuilt when the record's card id differs from the
        /// cached model's id, and cleared when the record has no card.
        /// </summary>
        private UIEnterSalesCustomer _selectedCard;
        /// <summary>
        /// Backing field for ActivitySlipTransactionService; it is created on first access and then
        /// reused.
        /// </summary>
        private IActivitySlipTransactionService _activitySlipTransactionService;
        /// <summary>
        /// Backing field for ActivityService, filled on first access from an IIntActivityService
        /// created by the context.
        /// </summary>
        private IActivityService _activityService;
        /// <summary>
        /// Backing field for TaxCodeService, created on first access and reused afterwards.
        /// </summary>
        private ITaxCodeService _taxCodeService;

        /// <summary>
        /// Indicates if the Layout is being initialised when loaded data.
        /// Setting This value help us to prevent some event triggering when the layout is being intialised.
        /// </summary>
        public bool IsInitialisingLayout { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null message box. IsInitialisingLayout starts as
        /// true, so SetLayoutType returns false until something sets the flag to false.
        /// </summary>
        protected EnterSalesControllerBase(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert ?? throw new ArgumentNullException(nameof(messageBoxAlert));
            IsInitialisingLayout = true;
            // The helper receives this controller and a delegate for the form type name. Because
            // Context is only dereferenced inside the delegate, constructing the controller does
            // not touch Context.
            _trackingHelper = new Lazy<IAttachmentTrackingHelper>(
                () => new AttachmentTrackingHelper<EnterSalesControllerBase<TService, TBusObj, TUIEntList, TUIEnt, TIServiceTemplate, TIBusObjTemplate>>(this,
                    () => Context.SaleFormType.ToString()));
        }

        /// <summary>
        /// Role: This is a property use to get the Online Payment Now Payment method.
        /// Only override this for Online Payment enable enter sale screen else return a null.
        /// Add warning message for all overrides as it is now used by multiple class.
        /// The need to add refactor for that is not in the MVP release
        /// </summary>
        public virtual int? OnlinePaymentMethod { get { return null; } }

        /// <summary>
        /// role: use to hold the last saved object of the Enter Sales Form.
        /// this is use for the link record field after saved a sales in Enter Sales Screen.
        /// </summary>
        public virtual object LastSalesSaved { get; protected set; }

        /// <summary>
        /// Null by default. With no value, ReceiveInTrayNotification logs an error and returns, the
        /// attachment tracking methods send the string form of Guid.Empty, and GetLinkedDocument
        /// sets BusinessEventUid to an empty string (Nullable&lt;Guid&gt;.ToString gives "" when
        /// there is no value).
        /// </summary>
        protected virtual Guid? DataRecordUID => null;
        /// <summary>
        /// Null by default, in which case GetLinkedDocument takes the lifecycle id from
        /// LifecycleUid(), which produces a fresh Guid on every call unless a subclass overrides
        /// it.
        /// </summary>
        protected virtual Guid? DataRecordLifecycleUID => null;

        /// <summary>
        /// Chooses the relationship key sent with in-tray refresh notifications by matching the
        /// concrete controller's runtime type name exactly. Any other subclass name, including a
        /// renamed one, throws ArgumentOutOfRangeException when this property is read, which
        /// happens in OnAfterInitializedController and HandleNewLink.
        /// </summary>
        private string AttachmentKey =>
            GetType().Name switch
            {
                "EnterSalesInvoiceController" => "InvoiceUID",
                "EnterSalesOrderController" => "OrderUID",
                "EnterSalesQuoteController" => "QuoteUID",
                _ => throw new ArgumentOutOfRangeException("saleFormType", Context?.SaleFormType,
                    "Unknown Enter Sales Form Type"),
            };

        /// <summary>
        /// Only records the deletion; nothing else in this class happens on delete.
        /// </summary>
        protected override void OnAfterDeleteItem()
        {
            _isDeleted = true;
        }

        /// <summary>
        ///     Cleanup resources and event handlers
        /// </summary>
        protected override void Cleanup()
        {
            // Removes this controller from the shared in-tray subscriber list before base cleanup,
            // so the closed screen stops receiving notifications. The Contains check makes the
            // removal harmless when the controller was never added.
            if (UIContext.InTrayNotificationSubscribers.Contains(this))
            {
                UIContext.InTrayNotificationSubscribers.Remove(this);
            }

            base.Cleanup();
        }


        /// <summary>
        /// Outside template mode the base data object is returned unchanged. In template mode a
        /// fresh event is produced from the stored template on every call, so changes made to an
        /// earlier returned object are not kept here.
        /// </summary>
        public override TBusObj GetDataObject()
        {
            if (!IsInEditTemplateMode)
            {
                return base.GetDataObject();
            }

            //Role: in template mode we need to use the template object for conversion to actual event on save
            return CreateEventFromTemplate(TemplateOfEditTemplateSource);
        }


        /// <summary>
        /// The 'as' cast gives null when the base context does not implement IEnterSaleContext.
        /// Almost every member below dereferences this property without a null check.
        /// </summary>
        public IEnterSaleContext Context => base.Context as IEnterSaleContext;
        /// <summary>
        /// Maps the entity id onto an integer sale id before asking the context for linked
        /// documents. For example, an Id of "42" becomes 42 and is looked up. A null Id, an Id that
        /// converts to 0, or one that Convert.ToInt32 rejects (say "abc", which raises
        /// FormatException) returns an empty container instead of reaching the context.
        /// </summary>
        public IConveyLinkedDocumentsContainer GetLinkedDocumentConveyingContainer()
        {
            var bizObjId = EntInfo.Id;
            if (bizObjId == null)
            {
                return EmptyContainer();
            }

            int parsedId;
            try
            {
                parsedId = Convert.ToInt32(bizObjId);
                if (parsedId == 0)
                {
                    return EmptyContainer();
                }
            }
            catch (Exception)
            {
                return EmptyContainer();
            }

            return Context.GetLinkedDocument(parsedId);
        }

        /// <summary>
        /// Builds a container whose LinkedDocuments is an empty array. LinkedDocument is not
        /// assigned here, and callers such as OnAfterInitializedController check LinkedDocument for
        /// null to tell that nothing is linked.
        /// </summary>
        private static IConveyLinkedDocumentsContainer EmptyContainer()
        {
            var container = ARLiveDynamicType<IConveyLinkedDocumentsContainer>.NewInstance();
            container.LinkedDocuments = Array.Empty<IDocument>();
            return container;
        }

        /// <summary>
        /// Holds the linked-document state for this screen. It is loaded during initialisation or
        /// HandleNewLink, changed by ReceiveInTrayNotification, and read by UnlinkDocument and the
        /// thumbnail loader.
        /// </summary>
        public IConveyLinkedDocumentsContainer LinkedDocumentContainer { get; set; }
        /// <summary>
        /// Callback registered through SetThumbnailNotifier. It is invoked after a thumbnail
        /// arrives or the shown document changes, and every call site uses ?. because it may not
        /// have been set.
        /// </summary>
        protected Action FnNotify { get; set; }

        /// <summary>
        /// Chooses one of several paths depending on how many entity parameters the screen was
        /// opened with. With none, existing links are loaded and the first matching one is shown.
        /// With one, the container is only loaded. With two, parameter index 1 is a UIDocument to
        /// link now. Three or more parameters take no path here.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Adding only when absent keeps one entry per controller, so a repeated initialisation
            // does not deliver each notification twice.
            if (!UIContext.InTrayNotificationSubscribers.Contains(this))
            {
                UIContext.InTrayNotificationSubscribers.Add(this);
            }

            // A null or empty parameter array both mean a plain open of the sale, so existing
            // links are shown.
            if (EntInfo.Parameters == null || !EntInfo.Parameters.Any())
            {
                LinkedDocumentContainer = GetLinkedDocumentConveyingContainer();
                if (LinkedDocumentContainer?.LinkedDocument == null)
                {
                    return;
                }

                // The container can hold several documents, so the one shown is the entry whose
                // DocumentId equals the string form of the primary link's DocumentId. First throws
                // if no entry matches.
                InTrayDocument =
                    new UIDocument(LinkedDocumentContainer.LinkedDocuments.First(d => d.DocumentId == LinkedDocumentContainer.LinkedDocument.DocumentId.ToString())) //convey container can have multiple
                    {
                        // The spinner image stays visible until
                        // LoadInTrayDocumentThumbnailInBackground replaces it with the downloaded
                        // thumbnail.
                        SourceImage = Resources.Resources.Spinner_WhiteBackground
                    };

                // Runs after InTrayDocument is assigned, because the background task may fall back
                // to InTrayDocument.DocumentId to find a thumbnail address.
                LoadInTrayDocumentThumbnailInBackground(LinkedDocumentContainer);

                // The notification carries the number of linked documents and this form's
                // relationship key. Other screens can then refresh their in-tray view; for
                // example, three linked documents on an invoice give Count 3 with Key
                // "InvoiceUID".
                var notification = new InTrayNotification()
                {
                    Count = LinkedDocumentContainer.LinkedDocuments.Length,
                    Relationship = new AttachmentRelationship()
                                   {
                                       Key = AttachmentKey
                                   }
                };

                UIContext.FireInTrayNotification(InTrayNotificationType.RefreshInTray, notification);
            }
            else if (EntInfo.Parameters.Length < 2)
            {
                // Exactly one parameter only loads the container; no document is displayed and no
                // notification is fired.
                LinkedDocumentContainer = GetLinkedDocumentConveyingContainer();
            }
            else if (EntInfo.Parameters.Length == 2)
            {
                // Index 1 of the two-element parameter array; a missing or non-UIDocument value
                // comes back as the null default, and then nothing is linked.
                var newLink = EntInfo.GetParameter<UIDocument>(1, null);
                if (newLink != null)
                {
                    HandleNewLink(newLink);
                }
            }
        }

        /// <summary>
        /// Builds a linked-document record for the new document, registers it with the context, and
        /// reloads the container. If the reload still has no primary link, the container is filled
        /// locally with just this document and the passed UIDocument is shown as given. Otherwise
        /// the existing primary link stays on screen and the new one is recorded as
        /// LastLinkedDocument.
        /// </summary>
        private void HandleNewLink(UIDocument document)
        {
            var linkedDocument = GetLinkedDocument(document.Source);
            Context.LinkDocument(linkedDocument);
            LinkedDocumentContainer = GetLinkedDocumentConveyingContainer();
            if (LinkedDocumentContainer.LinkedDocument == null)
            {
                // Local fill so the screen shows the document even though the reload returned no
                // primary link.
                LinkedDocumentContainer.LinkedDocument = linkedDocument;
                LinkedDocumentContainer.LinkedDocuments = new[] {linkedDocument.Document};
                InTrayDocument = document;
            }
            else
            {
                // UnlinkDocument prefers LastLinkedDocument over LinkedDocument, so undoing
                // targets this newly added link rather than the original primary one.
                LinkedDocumentContainer.LastLinkedDocument = linkedDocument;
                // The primary link's document is shown with a spinner while its thumbnail loads,
                // not the document just added.
                InTrayDocument = new UIDocument(LinkedDocumentContainer.LinkedDocument.Document)
                {
                    SourceImage = Resources.Resources.Spinner_WhiteBackground
                };
                LoadInTrayDocumentThumbnailInBackground(LinkedDocumentContainer);
            }

            // UnlinkDocument refuses to act unless this flag is set, so only a link made in this
            // view can be undone from it.
            LinkedDocumentContainer.DidLinkDocument = true;
            var notification = new InTrayNotification()
            {
                Count = LinkedDocumentContainer.LinkedDocuments.Length,
                Relationship = new AttachmentRelationship()
                {
                    Key = AttachmentKey
                }
            };

            UIContext.FireInTrayNotification(InTrayNotificationType.RefreshInTray, notification);
        }


        /// <summary>
        /// Copies the saved sale's identifiers from the context once the container has been
        /// processed, for the linked-record field. In template mode the event id comes from
        /// EventIdRead instead of the context's saved event id.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Save information for linked record
            SavedId = Context.SavedSaleId;
            SavedUId = Context.SavedSaleUId;
            SavedCardId = Context.SavedCardId;
            SavedEventId = IsInEditTemplateMode ? EventIdRead : Context.SavedEventId;
            SavedLayoutType = GetCurrentLayoutType();
        }

        /// <summary>
        /// Alternative to OnProcessContainerSuccess that reads identifiers from the saved object
        /// itself, tried as event, then order, then quote. An object of none of these kinds leaves
        /// the previous values, and only SavedLayoutType is updated. A missing UID or CardId
        /// becomes Guid.Empty or 0 through GetValueOrDefault.
        /// </summary>
        protected void SetSavedInfo(object savedObject)
        {
            if (!IsInEditTemplateMode)
            {
                // Save information for linked record
                if (savedObject is ISaleEvent saleEvent)
                {
                    SavedUId = saleEvent.UID.GetValueOrDefault();
                    SavedId = saleEvent.Id;
                    SavedCardId = saleEvent.CardId.GetValueOrDefault();
                    SavedEventId = saleEvent.EventId;
                }
                else if (savedObject is ISaleOrder saleOrder)
                {
                    SavedUId = saleOrder.UID.GetValueOrDefault();
                    SavedId = saleOrder.Id;
                    SavedCardId = saleOrder.CardId.GetValueOrDefault();
                    SavedEventId = saleOrder.EventId;
                }
                else if (savedObject is ISaleQuote saleQuote)
                {
                    SavedUId = saleQuote.UID.GetValueOrDefault();
                    SavedId = saleQuote.Id;
                    SavedCardId = saleQuote.CardId.GetValueOrDefault();
                    SavedEventId = saleQuote.EventId;
                }
            }
            else
            {
                // Templates have no sale UID here, so the UID is reset to Guid.Empty while Id and
                // CardId come from the template.
                SavedUId = Guid.Empty;
                // The three template checks are separate ifs rather than else-ifs, so an object
                // implementing more than one template interface ends with the values of the last
                // match.
                var template = TemplateOfEditTemplateSource as ISaleEventTemplate;
                if (template != null)
                {
                    SavedId = template.Id;
                    SavedCardId = template.CardId.GetValueOrDefault();
                    SavedEventId = EventIdRead;
                };
                var orderTemplate = TemplateOfEditTemplateSource as ISaleOrderTemplate;
                if (orderTemplate != null)
                {
                    SavedId = orderTemplate.Id;
                    SavedCardId = orderTemplate.CardId.GetValueOrDefault();
                    SavedEventId = EventIdRead;
                };
                var quoteTemplate = TemplateOfEditTemplateSource as ISaleQuoteTemplate;
                if (quoteTemplate != null)
                {
                    SavedId = quoteTemplate.Id;
                    SavedCardId = quoteTemplate.CardId.GetValueOrDefault();
                    SavedEventId = EventIdRead;
                }


            }
            // Recorded in both modes, so the linked record can reopen the sale with the layout it
            // was saved in.
            SavedLayoutType = GetCurrentLayoutType();
        }


        /// <summary>
        /// Does the sale have transactions that cant be edited or changed.
        /// Generally this is true for non interim business events if they cant be edited or deleted
        /// </summary>
        public virtual bool TransactionsCantBeChanged => false;

        public UIDocument InTrayDocument { get; set; }

        /// <summary>
        /// Gets if the screens should close after save.
        /// </summary>
        public bool CloseOnRecord  
        {
            get
            {
                // Any one condition is enough to close the screen after recording. For example,
                // updating an existing sale closes it. A new insert with no reversal, no
                // conversion, no in-tray document, no exit request and no six-element parameter
                // array stays open for the next entry.
                return InReversalMode
                       || IsConverted
                       || EntInfo.Mode == EditMode.Update
                       || MustExitOnSave
                       || InTrayDocument != null
                       || (EntInfo.Parameters != null && EntInfo.Parameters.Length == 6);// the only (known) case in which a parameters array gets passed in
                                                                                          // is when invoices are recurrently recorded - clicking "Done"
                                                                                          // should setup the next instalment only
            }
        }

        public bool IsDeleted => _isDeleted;

        /// <summary>
        /// False when company preferences are not loaded, and true only when category tracking is
        /// switched on.
        /// </summary>
        public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;

        /// <summary>
        /// Get if the enter sales has settings like the Back Order Link
        /// </summary>
        public virtual bool HasBackOrderLink => false;

        /// <summary>
        /// Gets the value indicating whether the user is using Multiple Locations.
        /// Uses Inventory Control and Location Control module.
        /// </summary>
        public bool UseMultiLocation
        {
            get
            {

                // Non-retail products report false without touching the container or any service.
                if (Context.ProductProfile.ProductCode != ProductCode.Retail)
                {
                    return false;
                }

                // A cached flag on the sale container takes priority. Only when it is null is the
                // presentation location service asked, and that answer is not stored, so every
                // read repeats the call.
                ISaleContainer container = Context.GetContainerObject();
                if (container.IsMultiLocationExists != null)
                {
                    return (bool)container.IsMultiLocationExists;
                }

                var presentationLocationService =
                   Context.CreateService<IPresentationLocationService>(false);
                return presentationLocationService.IsMultiLocation();
            }
        }

        /// <summary>
        /// False when company preferences are missing; otherwise it follows the preference that
        /// warns about transactions with no job assigned.
        /// </summary>
        public bool WarnTransNoJobAssigned => CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned;

        /// <summary>
        /// Gets the value indicating whether a category must be assigned to lines.
        /// Forces the user to enter a category in this case.
        /// Category tracking must be turned on for this to return true.
        /// </summary>
        public bool RequiredCategory => CompanyPreferences != null && CompanyPreferences.TrackCategories;

        /// <summary>
        /// Gets a value indicating whether a warning should be shown if
        /// a customer has exceeded their credit limit.
        /// </summary>
        public bool UseCreditLimitWarning => CompanyPreferences != null && CompanyPreferences.UseCreditLimitWarning;

        /// <summary>
        /// Both search flags default to false when user preferences are not loaded.
        /// </summary>
        public bool SearchAccountsByName => UserPreferences != null && UserPreferences.SearchAccountsByName;

        public bool SearchItemsByName => UserPreferences != null && UserPreferences.SearchItemsByName;

        /// <summary>
        /// <para>This enum is used to check for if user should be able to save after reaching credit limit,
        /// will also see if the warning toggle and credits have been enabled or disabled.</para>
        /// <para>This enum will only be defaulted to None if the getter returns null.</para>
        /// </summary>
        public PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType => CompanyPreferences?.LimitCreditType ?? PreferencesIfCreditLimitExceededOnSaleAction.None;
        public virtual IOnlinePaymentViewController OnlinePaymentHelper { get; protected set; }

        /// <summary>
        /// Null when the data record is not an IUISalesRegister; IsDateOccurredInLockPeriod checks
        /// for that, while IsCardSelected dereferences it directly.
        /// </summary>
        public IUISalesRegister SalesRegister => DataRecord as IUISalesRegister;

        public bool InReversalMode { get; set; }

        /// <summary>
        /// Gets if the sale was converted from order to invoice or quote to invoice or quote to order.
        /// only valid after save is executed once
        /// </summary>
        public virtual bool IsConverted { get; protected set; }

        /// <summary>
        /// Stores the UId after Save
        /// (Enables Links record to find the UId of the last sale Saved)
        /// </summary>
        public virtual Guid SavedUId { get; protected set; }

        /// <summary>
        /// Stores the Id after Save
        /// (Enables Links record to find the Id of the last sale Saved)
        /// </summary>
        public virtual int SavedId { get; protected set; }

        /// <summary>
        /// Stores the CardId after Save
        /// (Enables Links record to find the CardId of the last sale Saved)
        /// </summary>
        public virtual int SavedCardId { get; protected set; }

        /// <summary>
        /// Stores the EventId after Save
        /// (Enables Links record to find the EventId of the last sale Saved)
        /// </summary>
        public virtual string SavedEventId { get; protected set; }

        /// <summary>
        /// Stores the LayoutType after Save
        /// (Enables Links record to find the LayoutType of the last sale Saved)
        /// </summary>
        public LayoutType SavedLayoutType { get; protected set; }

        public virtual ICustomEmailContent CustomEmailContent { get; protected set; }
        /// <summary>
        /// The base reports every sale as unpaid; subclasses may override this.
        /// </summary>
        public virtual FormInvoiceStatus FormInvoiceStatus => FormInvoiceStatus.UnPaid;
        public virtual decimal OriginalBalanceDue { get; protected set; }


        /// <summary>
        /// Gets if the transaction date is occurred in the locked period.
        /// </summary>
        public bool IsDateOccurredInLockPeriod
        {
            get
            {
                // True only when period locking is on, a lock date exists, and the lock date's
                // date part is later than the sale's DateOccurred. For example, a sale dated the
                // day before the lock date gives CompareTo > 0, so true. A sale dated on the lock
                // date itself, whatever its time of day, gives a result of 0 or less, so false.
                bool isDateOccurredInLockPeriod = false;
                if (CompanyPreferences != null && SalesRegister != null && CompanyPreferences.LockPeriods && CompanyPreferences.LockDate.HasValue)
                {
                    isDateOccurredInLockPeriod = CompanyPreferences.LockDate.Value.Date.CompareTo(SalesRegister.DateOccurred) > 0;
                }
                return isDateOccurredInLockPeriod;
            }
        }

        /// <summary>
        /// Check if this EnterSales form is in recurring mode - For View Model in EnterSale Form
        /// </summary>
        public bool IsInRecurringMode { get; set; }

        /// <summary>
        /// Message from recurring form to this EnterSales form to Exit determine the form to exit after saving
        /// </summary>
        public bool MustExitOnSave { get; set; }

        /// <summary>
        /// Role: Use to indicate if the Sale from this controller is from an edit template
        /// </summary>
        public bool IsInEditTemplateMode { get; set; }

        /// <summary>
        /// Role: Keep edit template source so that we need to dispose it when user creates a new record from edit mode
        /// </summary>
        public IScheduleList EditTemplateSource { get; protected set; }

        // Role: Used when we need to Save the DataRecord with the attached Activity Slip transaction
        public UIActivitySlipTransaction ActivitySlipTransaction { get; set; }

        /// <summary>
        /// Role: Used when we are using Auto Save. This is set with the Activity Slip transaction's Id.
        /// </summary>
        public int? ReferredActivitySlipTransactionId { get; set; }

        /// <summary>
        /// Role: use to get the selected card Customer form or quote name
        /// </summary>
        public string CustomerFormName
        {
            get
            {
                // Null when no card is selected or the card has no selling details. Otherwise it
                // is the printed form configured on the customer's selling details.
                if (SelectedCard != null && SelectedCard.SellingDetails != null)
                {
                    return SelectedCard.SellingDetails.PrintedForm;
                }
                return null;
            }
        }

        public SalesLoadActionParameter SalesLoadAction { get; set; }

        /// <summary>
        /// Picks the bank-account default from the context's default accounts, or null when there
        /// is none. SingleOrDefault throws InvalidOperationException if more than one bank-account
        /// setting exists.
        /// </summary>
        public int? DefaultElectronicAccountId =>
        Context.DefaultAccounts.SingleOrDefault(x => x.SettingType == DefaultAccountSettingType.BankAccount)?.AccountId;

        /// <summary>
        /// Same lookup for the undeposited funds setting. SetupValidation prompts for linked
        /// accounts when this is null but a bank account is present.
        /// </summary>
        public int? DefaultUndepositedAccountId =>
        Context.DefaultAccounts.SingleOrDefault(x => x.SettingType == DefaultAccountSettingType.UndepositedFundsAccount)?.AccountId;

        /// <summary>
        /// Property is used to enable/disable Hybrid layout per Enter Sales Screens
        /// <para>Setting the value to true will display Hybrid Layout. To hide this options in the Layout type screen.
        /// Expected to be only implemented in the Sale screens.</para>
        /// </summary>
        public virtual bool IsHybridLayout => false;

        /// <summary>
        /// The role of the property is for the UI to see what recurring entry was generated from this Enter Sales controller
        /// 
        /// Currently only exists for invoices
        /// </summary>
        public IScheduleList RecurringSource { get; protected set; }
        protected bool LoadRecurringOnGetNewItem { get; set; }
        /// <summary>
        /// The template being edited. GetDataObject converts it into an event and SetSavedInfo
        /// reads its Id and CardId in template mode.
        /// </summary>
        protected TIBusObjTemplate TemplateOfEditTemplateSource { get; set; }

        /// <summary>
        /// Indicates that we silently make a change to the OIP status, without the user manually doing it.
        /// Hack for allowing up to properly track the OIP enabled state,
        /// if the user saves an invoice with a payment with a surcharge
        /// </summary>
        public bool HasOipChangedSilently { get; set; }

        /// <summary>
        /// A new service instance is requested on every read; unlike the services near the end of
        /// the class, it is not cached.
        /// </summary>
        protected TIServiceTemplate TemplateService => Context.CreateService<TIServiceTemplate>(false);

        /// <summary>
        /// Base layout is Service. This value drives the layout-change prompts, the reimbursement
        /// line population, whether a freight line is required, and the telemetry and saved layout
        /// type.
        /// </summary>
        public virtual LayoutType GetCurrentLayoutType()
        {
            return LayoutType.Service;
        }

        /// <summary>
        /// Role: this is to get information on whether the customer charges GST or not, so it can be updated in the loadRecord properties for the layout definition.
        /// </summary>
        public virtual IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            return null;
        }


        /// <summary>
        /// Role: Reset all the Sales Register necessary field after Saving the transaction
        /// </summary>
        public void ResetSaleEntry()
        {
            // ResetData clears the record, and reversal mode is switched off afterwards, so a
            // reset always leaves the screen in normal entry mode.
            ResetData();
            InReversalMode = false;
        }

        public void LoadReversal()
        {
            // The record is captured before the reset because ResetSaleEntry clears the data. The
            // original is then handed to OnAfterReversal.
            var originalDataRecord = GetDataRecord();

            ResetSaleEntry();
            // Set after the reset because ResetSaleEntry turns reversal mode off; swapping these
            // two lines would leave the screen out of reversal mode.
            InReversalMode = true;

            OnAfterReversal(originalDataRecord);
        }

        /// <summary>
        /// Loads reversal properties on the reversed sale including lines.
        /// Called synchronously after LoadReversal().
        /// </summary>
        /// <param name="orginalDataRecord">The data record of the sale being reversed.</param>
        public virtual void OnAfterReversal(IUIObject orginalDataRecord)
        {
        }

        /// <summary>
        /// Null in the base, meaning no extra validation results.
        /// </summary>
        public virtual IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return null;
        }

        /// <summary>
        /// Direct cast: it throws InvalidCastException if DataRecord is not an IUIEnterSales, and
        /// gives null when no card is chosen.
        /// </summary>
        protected UICardLookup SelectedCardLookup => ((IUIEnterSales)DataRecord).Card;

        /// <summary>
        /// Null when the record has no card; GetExistingSalesQuoteOrders passes this straight to
        /// the summary query.
        /// </summary>
        protected virtual int? GetSelectedCardId()
        {
            var saleEvent = (IUIEnterSales)DataRecord;
            if (saleEvent.Card == null)
            {
                return null;
            }
            return saleEvent.Card.Id;
        }


        public void SetSelectedCard(int cardId)
        {
            // Only updates the context with the card id. The record's header defaults are filled
            // separately by SetDefaultValuesForCard.
            Context.UpdateContext(cardId);
        }


        /// <summary>
        /// Fills header defaults from the chosen customer's selling details: tax codes,
        /// salesperson, comment, tax-inclusive flag, delivery status, shipping method, payment
        /// details and address. Then it lets the subclass adjust existing lines. Nothing happens
        /// when the record has no card.
        /// </summary>
        public void SetDefaultValuesForCard()
        {

            var saleEvent = (IUIEnterSales)DataRecord;
            if (saleEvent.Card == null)
            {
                return;
            }

            // Validation is suppressed for the whole block so that the many dependent field
            // changes do not validate half-updated state. Normal validation resumes when the scope
            // is disposed.
            using (Context.Validation.CreateValidationStatusScope(ObjectValidationState.SuppressValidation))
            {
                // Saved into the context as soon as a card is chosen, before any sale has been
                // recorded.
                Context.SavedCardId = saleEvent.Card.Id;

                // SelectedCard is built from the same record Card checked above, so it is non-null
                // at this point.
                var selectedCard = SelectedCard.SellingDetails;

                // For example, a card named "Acme" gives the default memo "Sale; Acme".
                saleEvent.DefaultMemo = "Sale; " + saleEvent.Card.CardName;

                // The customer's own tax code is applied only when the card says to use it.
                // Otherwise the field is cleared to null, so a code left over from a previous
                // customer does not remain.
                saleEvent.CustomerTaxCode = selectedCard.UseCustomerTaxCode
                                                ? GetTaxCode(selectedCard.TaxCodeId)
                                                : null;

                // The freight tax code is set only for layouts that carry a freight line (see
                // IsFreightLineRequired); for example, a time billing layout with items excluded
                // leaves it unchanged.
                if (IsFreightLineRequired())
                {
                    saleEvent.FreightTaxCode = GetTaxCode(selectedCard.FreightTaxCodeId);
                }

                saleEvent.SalesPerson =
                    this.ConstructUIModelFromLookup<ICardLookup, UICardLookup>(selectedCard.SalesPersonId);

                // A comment id on the card wins, and GetSaleComment throws if that comment cannot
                // be found. Without one, the value stored in the session under the sale comment
                // key is used, defaulting to an empty string.
                saleEvent.Comment = selectedCard.CommentId.HasValue ? GetSaleComment(selectedCard.CommentId.Value).Description :
                    Context.SessionStore.GetString(StoreKeys.SaleCommentId, "");

                // Uses the tax-inclusive choice last stored for this session rather than a
                // per-card setting.
                saleEvent.IsTaxInclusive = LastUsedTaxInclusive;
                saleEvent.DeliveryStatus = UIDocumentActionMethods.ConvertDocumentActionToUIDocumentAction(selectedCard.InvoiceDelivery);

                saleEvent.ShippingMethod =
                    this.ConstructUIModelFromLookup<IShippingMethodLookup, UIShippingMethodLookup>(
                        selectedCard.ShippingMethodId);

                // Implemented by each subclass, since payment details differ between sale types.
                SetSelectedCardPaymentDetails();

                SetSelectedCardAddressDetails(saleEvent);


                //Role: Update tax code for existing lines if available!
                ResetValuesOnExistingLines(saleEvent);
            }
        }

        protected UITaxCode GetTaxCode(int taxCodeId)
        {
            return this.ConstructUIModelFromReferenceObject<ITaxCode, UITaxCode>(taxCodeId);
        }

        protected virtual void ResetValuesOnExistingLines(IUIEnterSales record)
        {

        }

        /// <summary>
        /// One pair per AddressNames value, in the order Enum.GetValues returns (sorted by
        /// underlying value), with text localised for the current product profile.
        /// </summary>
        public List<KeyValuePair<AddressNames, string>> GetAddressNamesList()
        {
            var names = new List<KeyValuePair<AddressNames, string>>();
            foreach (object value in Enum.GetValues(typeof(AddressNames)))
            {
                names.Add(new KeyValuePair<AddressNames, string>((AddressNames)value, ((Enum)value).GetLocalisedText(ProductProfile)));
            }
            return names;
        }

        /// <summary>
        /// Same pattern as GetAddressNamesList, applied to the delivery type enumeration.
        /// </summary>
        public List<KeyValuePair<UIDocumentAction, string>> GetDeliveryTypeList()
        {
            var names = new List<KeyValuePair<UIDocumentAction, string>>();
            foreach (object value in Enum.GetValues(typeof(UIDocumentAction)))
            {
                names.Add(new KeyValuePair<UIDocumentAction, string>((UIDocumentAction)value, ((Enum)value).GetLocalisedText(ProductProfile)));
            }
            return names;
        }

        /// <summary>
        /// Role: Cached location from the layout type
        /// </summary>
        public int EventLineCount
        {
            // Not cached: every read calls GetLineCount, which returns 0 in the base.
            get { return GetLineCount(); }
        }

        protected virtual int GetLineCount()
        {
            return 0;
        }

        /// <summary>
        /// Role: Method to update the Layout type between Service, Item, Time Billing(Any additional type will be added here)
        /// </summary>
        public virtual bool SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            // While the layout is being set up from loaded data, every change request is refused
            // without prompting.
            if (IsInitialisingLayout)
            {
                return false;
            }

            var result = DialogResult.OK;

            if (EventLineCount > 0)
            {
                if (CustomerChanged)
                {
                    result = _messageBoxAlert.Show(MessageBoxAlertType.Warning,
                                                    Languages.EnterSales_Warning_CustomerWithDifferentLayout, MessageBoxAlertButtons.OKCancel);
                }
                else if (
                    //Role: Line will be cleared if the layout is switched from Service/Timebilling to Item.. or vice versa
                    (GetCurrentLayoutType() == LayoutType.TimeBilling || GetCurrentLayoutType() == LayoutType.Item || layoutType == LayoutType.Item))
                {
                    result = _messageBoxAlert.Show(MessageBoxAlertType.Warning,
                                                    Languages.EnterSales_Warning_ChangingLayoutWithLines, MessageBoxAlertButtons.OKCancel);
                }
            }
            return result == DialogResult.OK;
        }

        public virtual decimal GetSaleAmount()
        {
            return 0M;
        }

        public virtual decimal GetSaleBalanceDue()
        {
            return 0M;
        }

        #region new Lines

        public virtual void AddLine(object currentRow) { }

        public virtual void AddHeaderLine(object currentRow) { }

        public virtual void AddSubTotalLine(object currentRow) { }

        /// <summary>
        /// "Add New Line event call to add new base on the parameter lineType 
        /// </summary>
        /// <param name="lineType"></param>
        /// <returns></returns>
        public virtual IUIEnterSalesLineBase AddNewLine(EnterSalesLineTypes lineType)
        {
            return null;
        }

        public virtual IUIEnterSalesLineBase AddNewItemLine()
        {
            return null;
        }

        /// <summary>
        /// Adds a Normal line and fills it from the reimbursement summary according to the current
        /// layout. AddNewLine returns null in this base, so it relies on a subclass override. A
        /// non-empty summary description replaces the line's description.
        /// </summary>
        public virtual void AddReimbursementLine(UICustomerReimburseSummary reimburseSummary)
        {
            var newLine = AddNewLine(EnterSalesLineTypes.Normal);

            // The tax-inclusive flag is turned off while the line is populated and restored at the
            // end, so reimbursed amounts are entered as tax-exclusive values.
            var tempTaxInclusive = IsTaxInclusive;
            if (tempTaxInclusive)
            {
                //Ensure that line tax is exclusive so the normalization is appropriate.
                IsTaxInclusive = false;
            }

            switch (GetCurrentLayoutType())
            {
                case LayoutType.Item:
                    PopulateItemLine((IUIItemLine)newLine, reimburseSummary);
                    break;
                case LayoutType.TimeBilling:
                    // The time billing path returns the line found at the same position after
                    // population, which may be a different object from the one added. The
                    // description is therefore written to the returned line.
                    newLine = PopulateTimeBillingServiceLine((IUITimeBillingLine)newLine, reimburseSummary);
                    break;
                default:
                    PopulateEventFinancialLine((IUIFinancialLine)newLine, reimburseSummary);
                    break;
            }

            if (!string.IsNullOrEmpty(reimburseSummary.Description))
            {
                newLine.Description = reimburseSummary.Description;
            }

            IsTaxInclusive = tempTaxInclusive;
        }

        /// <summary>
        /// Keeps the given lookup when its item exists and is sold. Otherwise it replaces the
        /// lookup with the time billing sale item lookup for the given id.
        /// </summary>
        internal UIItemActivityLookup GetItemActivityLookup(IPresentationLookupService preService,
            UIItemActivityLookup itemActivity, int id)
        {
            var itemService = Context.CreateService<IItemService>(false);
            var item = itemService.GetItemById(itemActivity.BusinessObject.Id);

            if (item != null && item.IsSold)
            {
                return itemActivity;
            }

            return this.ConstructUIModel<IItemActivityLookup, UIItemActivityLookup>(
                        preService.GetTimeBillingSaleItemLookupById(id));

        }


        /// <summary>
        /// Sets ItemActivity from the purchase's item when available, then from the summary's
        /// reimburse activity or item, and last from an activity lookup. It then re-reads the line
        /// at the recorded position and puts the amounts and financial fields on that object, which
        /// is also the return value. The position is taken first because the line is located again
        /// by position afterwards.
        /// </summary>
        private IUIEnterSalesLineBase PopulateTimeBillingServiceLine(IUITimeBillingLine line,
            UICustomerReimburseSummary reimburseSummary)
        {
            //find existing line
            var position = GetLinePosition((IUIEnterSalesLineBase)line);

            //add reimbursement to line if available
            if (reimburseSummary.DomainType == typeof(IPurchaseEvent))
            {
                if (reimburseSummary.ItemId.HasValue)
                {
                    line.UnitCount = reimburseSummary.UnitCount.GetValueOrDefault();

                    //From the card setting
                    var preService = Context.CreateService<IPresentationLookupService>(false);
                    if (preService != null)
                    {
                        var timeBillingSaleLookup = this.ConstructUIModel<IItemActivityLookup, UIItemActivityLookup>(
                            preService.GetTimeBillingSaleItemLookupById(reimburseSummary.ItemId.Value));

                        if (timeBillingSaleLookup != null)
                        {
                            // Item-type lookups go through GetItemActivityLookup, which keeps the
                            // lookup only when the item is sold.
                            if (timeBillingSaleLookup.TimeBillingType == TimeBillingSaleType.Item)
                            {
                                int id = reimburseSummary.GetActivityOrItemId();
                                line.ItemActivity = GetItemActivityLookup(preService, timeBillingSaleLookup, id);
                            }
                            else
                            {
                                line.ItemActivity = timeBillingSaleLookup;
                            }
                        }

                    }
                }
            }

            //From Employee Setting
            if (line.ItemActivity == null)
            {

                if (reimburseSummary.ReimburseActivityItem != null)
                {
                    line.ItemActivity = reimburseSummary.ReimburseActivityItem;
                }
                else
                {
                    var preService = Context.CreateService<IPresentationLookupService>(false);
                    if (preService != null)
                    {
                        var activityId = reimburseSummary.GetActivityOrItemId();
                        var timeBillingSaleLookup = this.ConstructUIModel<IItemActivityLookup, UIItemActivityLookup>(
                            preService.GetTimeBillingSaleActivityLookupById(activityId));

                        if (timeBillingSaleLookup != null)
                        {
                            line.ItemActivity = timeBillingSaleLookup;
                        }

                    }
                }
            }

            var sourceLine = GetLineInPosition(position);
            // For a time billing line the whole reimbursed amount becomes ItemTotal. For an item
            // line with a non-zero unit count the unit price is derived: for example 150 over 3
            // units gives UnitAmount 50 and ItemTotal 150. A zero count leaves UnitAmount
            // unchanged.
            if (reimburseSummary.ReimburseAmount.HasValue)
            {
                switch (sourceLine)
                {
                    case IUITimeBillingLine timeBillingLine:
                        // Time Billing line amount = reimbursed amount on the line.
                        timeBillingLine.ItemTotal = reimburseSummary.ReimburseAmount.Value;
                        break;
                    case IUIItemLine itemLine:
                        if (itemLine.UnitCount != 0)
                        {
                            itemLine.UnitAmount = reimburseSummary.ReimburseAmount.Value / itemLine.UnitCount;
                        }
                        itemLine.ItemTotal = reimburseSummary.ReimburseAmount.Value;
                        break;
                }
            }

            //From event financial line 
            PopulateEventFinancialLine((IUIFinancialLine)sourceLine, reimburseSummary);

            return sourceLine;
        }

        /// <summary>
        /// A purchase reimbursement with an item sets the item and unit count. Otherwise the
        /// summary's ReimburseItem fills ItemId when the line has none. For example, amount 100
        /// with 4 units gives UnitAmount 25 and ItemTotal 100. A unit count of zero or less leaves
        /// UnitAmount as it was.
        /// </summary>
        private void PopulateItemLine(IUIItemLine line, UICustomerReimburseSummary reimburseSummary)
        {
            //add reimbursement to line if available
            if (reimburseSummary.DomainType == typeof(IPurchaseEvent))
            {
                if (reimburseSummary.ItemId.HasValue)
                {
                    line.UnitCount = reimburseSummary.UnitCount.GetValueOrDefault();
                    line.ItemId = reimburseSummary.ItemId;
                }
            }

            if (!line.ItemId.HasValue && reimburseSummary.ReimburseItem != null)
            {
                line.ItemId = reimburseSummary.ReimburseItem.Id;
            }

            if (reimburseSummary.ReimburseAmount.HasValue)
            {
                if (line.UnitCount > 0)
                {
                    line.UnitAmount = reimburseSummary.ReimburseAmount.Value / line.UnitCount;
                }

                line.ItemTotal = reimburseSummary.ReimburseAmount.Value;
            }

            //From event financial line 
            PopulateEventFinancialLine(line, reimburseSummary);
        }

        /// <summary>
        /// The account is filled only when the line has none. It is the income account of a sold
        /// purchase item when there is one, otherwise the summary's ReimburseAccount. The job is
        /// set only when the summary's job id resolves to a lookup, and the amount, when present,
        /// overwrites the line amount.
        /// </summary>
        private void PopulateEventFinancialLine(IUIFinancialLine line, UICustomerReimburseSummary reimburseSummary)
        {
            if (line.Account == null)
            {
                if (reimburseSummary.DomainType == typeof(IPurchaseEvent))
                {
                    if (reimburseSummary.ItemId.HasValue)
                    {
                        var itemService = Context.CreateService<IItemService>(false);
                        var item = itemService?.GetItemById(reimburseSummary.ItemId.Value);

                        if (item != null && item.IsSold)
                        {
                            if (item.IncomeAccountId.HasValue)
                            {
                                var accountService = Context.CreateService<IAccountService>(false);
                                var incomeAccount = this.ConstructUIModel<IAccount, UIAccount>(accountService.GetItemById(item.IncomeAccountId.Value));
                                // SetupUIModel runs on the freshly built account model before it
                                // is assigned to the line.
                                SetupUIModel(incomeAccount);
                                line.Account = incomeAccount;
                            }
                        }
                    }
                }

                if (line.Account == null)
                {
                    line.Account = reimburseSummary.ReimburseAccount;
                }
            }

            if (Context.TryGetLookupObject<IJobLookup>(reimburseSummary.JobId, out var jobLookup))
            {
                line.Job = this.ConstructUIModel<IJobLookup, UIJobLookup>(jobLookup);
            }

            if (reimburseSummary.ReimburseAmount.HasValue)
            {
                line.Amount = reimburseSummary.ReimburseAmount.Value;
            }
        }

        public bool LastUsedTaxInclusive
        {

            get
            {
                // Stored in the session under the sale tax-inclusive key for the enter-sale form
                // type. The setter therefore changes the default for later sales entered in the
                // same session, and SetDefaultValuesForCard reads this value.
                return EventTaxInclusiveSessionHelper.GetStoredTaxInclusiveValue(SessionStore,
                                                                                 StoreKeys.SaleTaxInclusive,
                                                                                 TaxInclusiveFormType.EnterSale);
            }
            set
            {
                EventTaxInclusiveSessionHelper.SetStoredTaxInclusiveValue(SessionStore, StoreKeys.SaleTaxInclusive,
                                                                          TaxInclusiveFormType.EnterSale, value);
            }

        }

        /// <summary>
        /// True when the record's CardId has a value; it dereferences SalesRegister without a null
        /// check.
        /// </summary>
        public bool IsCardSelected => SalesRegister.CardId != null;

        public bool CustomerChanged { get; set; }

        /// <summary>
        /// Rebuilt only when the selected card id differs from the cached model's, so repeated
        /// reads for the same card share one model with its context set. It returns null and drops
        /// the cache when no card is chosen.
        /// </summary>
        public virtual UIEnterSalesCustomer SelectedCard
        {
            get
            {
                // select card may have changed
                if (SelectedCardLookup == null)
                {
                    _selectedCard = null;
                    return null;
                }

                // Recreate Selected Card Model when new card has been selected
                if (_selectedCard == null || _selectedCard.Id != SelectedCardLookup.Id)
                {
                    _selectedCard = new UIEnterSalesCustomer(SelectedCardLookup.BusinessObject);
                    _selectedCard.SetContext(Context);
                }

                return _selectedCard;
            }
        }

        /// <summary>
        /// Checks if selected Card has Existing Sales Quotes or Orders in unconverted state
        /// </summary>
        public bool IsExistingSalesQuoteOrders
        {
            get
            {
                var selectedCard = SelectedCard;
                // Reports false when no card is selected, because SelectedCard is
                // then null.
                return selectedCard != null && selectedCard.IsExistingSalesQuoteOrders;
            }
        }

        /// <summary>
        /// Returns an empty list when the selected customer has no unconverted quotes or orders.
        /// Otherwise it returns a binding list of order and quote summaries for the customer, with
        /// both other query filters passed as null.
        /// </summary>
        public IEnumerable<IUISalesRegister> GetExistingSalesQuoteOrders()
        {
            if (!IsExistingSalesQuoteOrders)
            {
                return new List<IUISalesRegister>();
            }

            var list = new UIObjectBindingList<UISaleRegister, ISaleRegisterSummary>(
                Context.CreateService<IPresentationSalesService>(false)
                    .GetSaleOrderAndQuoteSummary(GetSelectedCardId(), null, null), Context);

            return list;
        }

        /// <summary>
        /// No jobs for the card gives NoJobs; jobs with none tracking reimbursements give
        /// NoJobsTracked; one tracking job is enough for CanReimburse. For example, two jobs with
        /// only one tracking reimbursements returns CanReimburse.
        /// </summary>
        public ReimburseState GetReimburseState(int cardId)
        {
            var service = Context.CreateService<IJobService>(false);
            var jobs = service.GetJobsByCard(cardId);
            if (!jobs.Any())
            {
                return ReimburseState.NoJobs;
            }

            if (!jobs.Any(job => job.IsTrackingReimbursements))
            {
                return ReimburseState.NoJobsTracked;
            }

            return ReimburseState.CanReimburse;
        }

        /// <summary>
        /// Header and subtotal lines of all three sale types are never empty. Financial lines count
        /// as empty only when no account is chosen. Any other line type, such as an item line, is
        /// reported as not empty.
        /// </summary>
        public virtual bool IsLineEmpty(object currentRow)
        {
            // If is it a header or a sub total line, returns false
            if ((currentRow is UISaleEventSubTotalLine)
                || (currentRow is UISaleEventHeaderLine)
                || (currentRow is UISaleOrderSubTotalLine)
                || (currentRow is UISaleOrderHeaderLine)
                || (currentRow is UISaleQuoteSubTotalLine)
                || (currentRow is UISaleQuoteHeaderLine))
            {
                return false;
            }

            // Check if the item or the account field is blank
            if (currentRow is UISaleEventFinancialLine line && line.Account == null)
            {
                return true;
            }
            if (currentRow is UISaleQuoteFinancialLine quoteLine && quoteLine.Account == null)
            {
                return true;
            }
            if (currentRow is UISaleOrderFinancialLine orderLine && orderLine.Account == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Use for the View reversal Mode to exclude the other controller(TOL) events data record objects
        /// </summary>
        public virtual object[] GetRecapParameters()
        {
            // The base recap contains only the current data record; subclasses may add more
            // objects.
            return new object[] { GetDataRecord() };
        }

        /// <summary>
        /// Copies appropriate values from cloneFrom to the data record.
        /// If cloneFrom is a UISaleEvent lines are copied as well.
        /// </summary>
        /// <param name="cloneFrom"></param>
        public void CloneEnterSalesDataRecord(object cloneFrom)
        {

            var fromType = cloneFrom.GetType();

            var dataRecord = DataRecord;
            // Suppressed so that each copied property does not trigger the record's dependent
            // updates while the copy is in progress; it is switched back on after all lines are
            // added.
            dataRecord.SuppressUIPropertyChanged = true; // don't fire property changed events for properties that update the record

            // Set IsCloning flag for reset fields and avoid trigger the Validation
            if (DataRecord is IUIEnterSales data)
            {
                // IsCloning lets the record skip resets and validation that would otherwise run
                // while fields are being set.
                data.IsCloning = true;
            }


            var toType = ((object)dataRecord).GetType();

            // The target form type is matched on the exact runtime type. For example, a
            // UISaleQuote target gives SaleQuote. Any other type, including unlisted subclasses,
            // counts as SaleEvent, so the ToEvent flag decides what is copied.
            EnterSalesFormType type;
            if (toType == typeof(UISaleEventPayment))
            {
                type = EnterSalesFormType.SaleEvent;
            }
            else if (toType == typeof(UISaleQuote))
            {
                type = EnterSalesFormType.SaleQuote;
            }
            else if (toType == typeof(UISaleOrderPayment))
            {
                type = EnterSalesFormType.SaleOrder;
            }
            else
            {
                type = EnterSalesFormType.SaleEvent;
            }

            // Properties are visited in the order given by their clone tag. A source property is
            // copied only when the target has a property of the same name whose own tag allows
            // this form type.
            foreach (var fromProperty in GetCloneableProperties<EnterSalesCloneTag>(fromType))
            {
                var toProperty = toType.GetProperty(fromProperty.Name);
                if (toProperty != null && IsCopyAllowed(toProperty, type))
                {
                    var value = fromProperty.GetValue(cloneFrom, null);
                    // A null source value for a string target becomes an empty string, except for
                    // ForeignCurrencyCode, which keeps null.
                    if (value == null && toProperty.PropertyType == typeof(string) && !fromProperty.Name.Equals("ForeignCurrencyCode"))
                    {
                        value = "";
                    }
                    toProperty.SetValue(dataRecord, value, null);
                }
            }

            //copy particular objects
            switch (cloneFrom)
            {
                case UISaleEventPayment invoice:
                    {
                        foreach (UISaleEventLineBase fromLine in invoice.Lines)
                        {
                            // ** Take care for new added lines only because they don't have Id
                            // ** Clone item line to income account if Items exist
                            if (fromLine is UISaleEventItemLine tempItemLine
                                && tempItemLine?.ItemActivity != null)
                            {
                                // A negative ItemActivity Id marks a line added in the source but
                                // not yet saved, and it gets a new item line. Other item lines get
                                // a new line of the same line type.
                                var cloneIdItemActivity = tempItemLine.ItemActivity.Id < 0
                                                                                   ? AddNewItemLine()
                                                                                   : AddNewLine(fromLine.LineType);
                                CloneEnterSalesDataRecordLineItem(cloneIdItemActivity, fromLine);
                            }
                            else
                            {
                                CloneEnterSalesDataRecordLineItem(AddNewLine(fromLine.LineType),
                                                                  fromLine);
                            }
                        }
                    }
                    break;
                case UISaleQuote quote:
                    {
                        foreach (UISaleQuoteLineBase fromLine in quote.Lines)
                        {
                            // ** Take care for new added lines only because they don't have Id
                            // ** Clone item line to income account if Items exist
                            if (fromLine is UISaleQuoteItemLine tempItemLine
                                && tempItemLine?.ItemActivity != null)
                            {
                                var cloneIdItemActivity = tempItemLine.ItemActivity.Id < 0
                                                                                   ? AddNewItemLine()
                                                                                   : AddNewLine(fromLine.LineType);
                                CloneEnterSalesDataRecordLineItem(cloneIdItemActivity, fromLine);
                            }
                            else
                            {
                                CloneEnterSalesDataRecordLineItem(AddNewLine(fromLine.LineType),
                                                                  fromLine);
                            }
                        }
                    }
                    break;

                case UISaleOrderPayment invoice:
                    {
                        foreach (IUIEnterSalesLineBase fromLine in invoice.Lines)
                        {
                            // ** Take care for new added lines only because they don't have Id
                            // ** Clone item line to income account if Items exist
                            if (fromLine is UISaleOrderItemLine tempItemLine
                                && tempItemLine?.ItemActivity != null)
                            {
                                var cloneIdItemActivity = tempItemLine.ItemActivity.Id < 0
                                                                                   ? AddNewItemLine()
                                                                                   : AddNewLine(fromLine.LineType);
                                CloneEnterSalesDataRecordLineItem(cloneIdItemActivity, fromLine);
                            }
                            else
                            {
                                CloneEnterSalesDataRecordLineItem(AddNewLine(fromLine.LineType),
                                                                  fromLine);
                            }
                        }
                    }
                    break;

            }

            // Notifications and the cloning flag are restored only after every line has been
            // added, so the record raises its change handling once it is complete.
            dataRecord.SuppressUIPropertyChanged = false;

            if (DataRecord is IUIEnterSales clone)
            {
                clone.IsCloning = false;
            }

        }

        /// <summary>
        /// Public properties with the tag attribute and a setter, sorted by the attribute's order
        /// value. For example, tags ordered 2, 1 and 3 are copied in the sequence 1, 2, 3.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetCloneableProperties<T>(Type type) where T : CloneTag
        {
            return type.GetProperties().
                Where(x => x.GetCustomAttribute<T>() != null && x.CanWrite).
                OrderBy(x => x.GetCustomAttribute<T>().order);
        }

        /// <summary>
        /// Copies one line's values in two passes: first the fields of the matching line kind (time
        /// billing, item or date), then the financial fields when both lines are financial.
        /// Type-specific fields are skipped when the two lines are of different kinds. Activity
        /// slip references are moved to the new line at the end.
        /// </summary>
        protected void CloneEnterSalesDataRecordLineItem(IUIEnterSalesLineBase cloneTo, IUIEnterSalesLineBase cloneFrom)
        {
            // Suppressed while fields are copied and turned back on before the slip references
            // move.
            cloneTo.SuppressUIPropertyChanged = true;

            switch (cloneFrom)
            {
                // Each case applies only when the target line is of the same kind as the source,
                // so mismatched line kinds copy no type-specific fields.
                case IUITimeBillingLine timeBilling when cloneTo is IUITimeBillingLine cloneTl:
                    cloneTl.Activity = timeBilling.Activity;
                    cloneTl.Date = timeBilling.Date;
                    cloneTl.UnitCount = timeBilling.UnitCount;
                    cloneTl.UnitAmount = timeBilling.UnitAmount;
                    cloneTl.CostOfSales = timeBilling.CostOfSales;
                    break;
                case IUIItemLine item when cloneTo is IUIItemLine cloneIl:
                    cloneIl.Item = item.Item;
                    cloneIl.UnitCount = item.UnitCount;
                    cloneIl.PercentDiscount = item.PercentDiscount;

                    // Location for UISaleEventItemLine
                    switch (cloneIl)
                    {
                        // stock location for sale
                        case UISaleEventItemLine cloneSlIl when item.Location == null:
                            {
                                // only set location for trackable items
                                if (Context.TryGetLookupObject(cloneSlIl.ItemId.GetValueOrDefault(), out IItemLookup itemLookup)
                                    && itemLookup.IsInventoried)
                                {
                                    cloneSlIl.BusinessObject.LocationId = Context.GetDefaultLocationId();
                                }
                                break;
                            }
                        default:
                            cloneIl.Location = item.Location;
                            break;
                    }
                    cloneIl.UnitAmount = item.UnitAmount;
                    cloneIl.UnitAmountForeign = item.UnitAmountForeign;
                    cloneIl.Date = item.Date;
                    break;
                case IUIDateLine date when cloneTo is IUIDateLine cloneDl:
                    cloneDl.Date = date.Date;
                    break;
            }

            switch (cloneFrom)
            {
                case IUIFinancialLine cloneFrFlne:                                        // clone From Finalcial LiNE
                    switch (cloneTo)
                    {
                        case IUIFinancialLine cloneToFlne:
                            // The account is copied only when the new line has none, so a default
                            // account already set on the new line is kept.
                            if (cloneToFlne.Account == null) cloneToFlne.Account = cloneFrFlne.Account;
                            cloneToFlne.IsTaxExclusive = cloneFrFlne.IsTaxExclusive;
                            cloneToFlne.TaxCode = cloneFrFlne.TaxCode;
                            cloneToFlne.Amount = cloneFrFlne.Amount;
                            cloneToFlne.AmountForeign = cloneFrFlne.AmountForeign;
                            cloneToFlne.Job = cloneFrFlne.Job;
                            break;
                    }
                    break;
            }

            cloneTo.Description = cloneFrom.Description;

            cloneTo.SuppressUIPropertyChanged = false;

            // Runs after the copy so that slip lines pointing at the source line's business object
            // follow the new line.
            ChangeActivitySlipTransactionLineReference(cloneTo, cloneFrom);
        }

        /// <summary>
        /// Requires exactly one EnterSalesCloneTag declared on the target property (inherited tags
        /// are not searched) and returns that tag's flag for the target form type. For example, a
        /// tag with ToQuote false blocks the property when copying into a quote.
        /// </summary>
        private static bool IsCopyAllowed(PropertyInfo toProperty, EnterSalesFormType type)
        {
            var attribs = toProperty.GetCustomAttributes(typeof(EnterSalesCloneTag), false);

            if (attribs.Length != 1)
            {
                return false;
            }

            switch (type)
            {
                case EnterSalesFormType.SaleEvent:
                    return ((EnterSalesCloneTag)attribs[0]).ToEvent;
                case EnterSalesFormType.SaleOrder:
                    return ((EnterSalesCloneTag)attribs[0]).ToOrder;
                case EnterSalesFormType.SaleQuote:
                    return ((EnterSalesCloneTag)attribs[0]).ToQuote;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Resets each item line to its item's income account and each time billing line to its
        /// activity's income account. The freight line is reset to the Freight default account when
        /// one is set. A record that is not an IUIEnterSales, or has no freight line, returns
        /// without touching freight.
        /// </summary>
        protected void ResetDefaultAccountsInLines()
        {
            if (!(DataRecord is IUIEnterSales dataRecord))
            {
                return;
            }

            var lines = dataRecord.GetLines();

            foreach (var line in lines.OfType<IUIItemLine>())
            {
                if (line is IUIFinancialLineAccount itmLine && line.Item != null)
                {
                    itmLine.SetDefaultAccount(line.Item.IncomeAccountId);
                }
            }

            foreach (var line in lines.OfType<IUITimeBillingLine>())
            {
                if (line is IUIFinancialLineAccount billingLine && line.Activity != null && line.Activity.IncomeAccount != null)
                {
                    billingLine.SetDefaultAccount(line.Activity.IncomeAccount.Id);
                }
            }

            if (!(dataRecord.GetFreightLine() is IUIFinancialLineAccount freightLine))
            {
                return;
            }

            var freight = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.Freight);
            if (freight != null)
            {
                freightLine.SetDefaultAccount(freight.AccountId);
            }
        }

        #endregion

        protected ISaleEvent GetSaleEventById(int id)
        {
            // Each of these fetchers creates a new service and loads the object by integer id.
            var service = Context.CreateService<IIntSaleEventService>(false);
            var bizObject = service.GetItemById(id);

            return bizObject;
        }

        protected ISaleOrder GetSaleOrderById(int id)
        {
            var service = Context.CreateService<IIntSaleOrderService>(false);
            var bizObject = service.GetItemById(id);
            return bizObject;
        }

        protected ISaleQuote GetSaleQuoteById(int id)
        {
            var service = Context.CreateService<IIntSaleQuoteService>(false);
            var bizObject = service.GetItemById(id);
            return bizObject;
        }

        /// <summary>
        /// Empty in the base. In template mode it is used as the saved event id.
        /// </summary>
        public virtual string EventIdRead => string.Empty;

        public IBusinessObject GetBusinessObject()
        {
            return DataRecord.BusinessObject as IBusinessObject;
        }


        /// <summary>
        /// Session-stored payment method id, where 0 means none stored yet.
        /// </summary>
        private int DefaultPaymentMethodIdStored
        {
            get { return SessionStore.GetInt(StoreKeys.SalePaymentMethodId, 0); }
            set { SessionStore.SetInt(StoreKeys.SalePaymentMethodId, value); }
        }

        //Role: Please check view model class as well.
        protected bool IsFreightLineRequired()
        {
            switch (GetCurrentLayoutType())
            {
                case LayoutType.Service:
                case LayoutType.Item:
                    return true;
                case LayoutType.TimeBilling:
                    return UserPreferences.IncludeItemsonTimeBillingInvoices;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the session value when it is non-zero. Otherwise it loads payment methods (from
        /// cached lookups, or from the service ordered by description), picks the first Cash method
        /// or else the first method, and stores its id. For example, methods Cheque and Cash store
        /// Cash's id. With no methods the result stays 0.
        /// </summary>
        protected int DefaultPaymentMethodId
        {
            get
            {
                if (DefaultPaymentMethodIdStored != 0)
                {
                    return DefaultPaymentMethodIdStored;
                }

                // The service fallback is ordered by description, so "first method" means
                // alphabetically first when no Cash method exists.
                if (!Context.TryGetLookupData<IPaymentMethodLookup>(out var lookups))
                {
                    var preService = Context.CreateService<IPresentationLookupService>(false);
                    lookups = preService.GetAllPaymentMethodLookups().OrderBy(m => m.Description);
                }

                lookups = lookups ?? new List<IPaymentMethodLookup>();
                var paymentMethodLookups = lookups.ToList();
                if (paymentMethodLookups.Any())
                {
                    var method = paymentMethodLookups.FirstOrDefault(m => m.Type == PaymentType.Cash)
                                 ?? paymentMethodLookups.FirstOrDefault();
                    if (method != null)
                    {
                        DefaultPaymentMethodIdStored = method.Id;
                    }
                }

                return DefaultPaymentMethodIdStored;
            }
        }

        /// <summary>
        /// Picks the preferred payment method in priority order: the session's PaymentMethodId if
        /// that method still exists, then the stored default if it still exists. Failing both, the
        /// stored default is cleared and recomputed. For example, a stored id whose method was
        /// deleted is reset to 0, and DefaultPaymentMethodId then chooses Cash or the first method
        /// again.
        /// </summary>
        protected int GetDefaultPaymentMethodId()
        {
            if (!Context.TryGetLookupData(out IEnumerable<IPaymentMethodLookup> lookups))
            {
                var preService = Context.CreateService<IPresentationLookupService>(false);
                lookups = preService.GetAllPaymentMethodLookups().OrderBy(m => m.Description);
            }

            // Get the preferred payment method from the session store.
            int paymentMethodId = Context.SessionStore.GetInt(StoreKeys.PaymentMethodId, 0);

            lookups = lookups ?? new List<IPaymentMethodLookup>();
            var paymentMethodLookups = lookups.ToList();
            if (paymentMethodId != 0 && paymentMethodLookups.Any(m => m.Id == paymentMethodId))
            {
                return paymentMethodId;
            }

            if (DefaultPaymentMethodIdStored != 0 && paymentMethodLookups.Any(m => m.Id == DefaultPaymentMethodIdStored))
            {
                return DefaultPaymentMethodIdStored;
            }

            DefaultPaymentMethodIdStored = 0;
            return DefaultPaymentMethodId;
        }

        public void ValidateDataRecord()
        {
            // Validates the current data record through the base controller's Validate.
            Validate(DataRecord);
        }

        public virtual IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            // Validates the current business object as a template using the subclass's template
            // rules.
            return ValidateTemplateFromEvent(DataRecord.BusinessObject);
        }


        protected ICommentLookup GetSaleComment(int commentId)
        {
            // Refreshes the lookups when the comment is not cached. If it is still missing, a
            // HuxleyUIException with the CantFindComment code is thrown rather than null being
            // returned.
            if (!Context.TryGetLookupObjectWithRefresh(commentId, out ICommentLookup commentLookup))
            {
                throw new HuxleyUIException(UIExceptionCode.CantFindComment);
            }
            return commentLookup;
        }


        protected T GetContainerObject<T>() where T : class
        {
            // Null when the context's container is not of type T.
            return Context.GetContainerObject() as T;
        }

        #region abstract methods


        public abstract void CopyEventToTemplate(TBusObj evt, TIBusObjTemplate template);

        /// <summary>
        /// Used by GetDataObject in template mode to produce the event that gets saved.
        /// </summary>
        public abstract TBusObj CreateEventFromTemplate(TIBusObjTemplate template);

        public abstract TIBusObjTemplate CreateTemplateFromEvent(TBusObj evt);

        public abstract IEnumerable<IValidationResult> ValidateTemplateFromEvent(TBusObj evt);


        /// <summary>
        /// Called from SetDefaultValuesForCard inside its validation-suppression scope.
        /// </summary>
        public abstract void SetSelectedCardPaymentDetails();

        /// <summary>
        /// AddReimbursementLine turns this off and back on around line population, so setters must
        /// accept that round trip.
        /// </summary>
        protected abstract bool IsTaxInclusive { get; set; }

        /// <summary>
        /// Call the inherited class of EnterSales to try getting the line item based on the position
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected abstract IUIEnterSalesLineBase GetLineInPosition(int position);

        /// <summary>
        /// Paired with GetLineInPosition: PopulateTimeBillingServiceLine records a line's position
        /// and later re-reads whatever line sits there.
        /// </summary>
        protected abstract int GetLinePosition(IUIEnterSalesLineBase line);

        public abstract void SetDocumentAction(DocumentAction documentAction, int saleId);

        #endregion

        #region time biliing
        ///Role: called by activity slip form only when the date has to be broken up in the enter sale form.
        internal virtual void SetLineByConsolidate(
            UIActivitySlipTransaction slipTransaction,
            bool notes,
            ISaleContainer saleContainer)
        {
        }

        /// <summary>
        /// No-op in the base; AddActivitySlipTransaction calls it when the slip lines are added
        /// without consolidation.
        /// </summary>
        internal virtual void SetActivitySlipTransLine(
            UIActivitySlipTransaction slipTransaction,
            bool notes,
            ISaleContainer saleContainer)
        {
        }

        /// <summary>
        /// Role: This method is for activity slip transaction screen to load a chosen template to enter sale screen to save as new transaction
        /// After calling this method from activity slip transaction screen, we can call "AddActivitySlipTransaction" as normal adding activity slip
        /// </summary>
        public virtual void LoadTemplateAsNewSales()
        {
            //Call this to switch it back to new again!
            IsInEditTemplateMode = false;
        }



        /// <summary>
        /// Merges an activity slip transaction into the sale. Lines for slips already added are
        /// dropped first, and the rest are added consolidated or one by one. The result is kept in
        /// ActivitySlipTransaction. For example, existing slips A and B with incoming A and C keep
        /// only C, which is tagged with the existing transaction's Id and appended.
        /// </summary>
        public void AddActivitySlipTransaction(
            UIActivitySlipTransaction activitySlipTransaction,
            bool consolidate, bool useNotes, ISaleContainer container = null)
        {
            if (activitySlipTransaction == null) return;


            // Removes the duplicate lines from the incoming object's own list, so the caller's
            // transaction is changed too.
            FilterOutAlreadyAddedTransactionLines(activitySlipTransaction);
            if (activitySlipTransaction.TransactionLines.Count < 1) return; //Return if all the lines have been added

            //Role: Get default Sale Event container
            container ??= GetContainerObject<ISaleEventContainer>();

            if (consolidate)
            {
                SetLineByConsolidate(activitySlipTransaction, useNotes, container);
            }
            else
            {
                SetActivitySlipTransLine(activitySlipTransaction, useNotes, container);
            }

            //Role: Keep track of ActivitySlipTransaction (Maintain the Reference)
            if (ActivitySlipTransaction != null)
            {
                activitySlipTransaction.TransactionLines.ForEach(tl =>
                {
                    tl.ActivitySlipTransactionId = ActivitySlipTransaction.Id;
                    ActivitySlipTransaction.TransactionLines.Add(tl);
                });
            }
            else ActivitySlipTransaction = activitySlipTransaction;
        }

        /// <summary>
        /// For each line already tracked, removes the first incoming line with the same
        /// ActivitySlipId, so at most one incoming line is removed per tracked line. Nothing is
        /// removed when no transaction is tracked yet.
        /// </summary>
        private void FilterOutAlreadyAddedTransactionLines(UIActivitySlipTransaction slipTransaction)
        {
            if (ActivitySlipTransaction == null) return;

            foreach (var line in ActivitySlipTransaction.TransactionLines)
            {
                var lineToRemove = slipTransaction.TransactionLines.FirstOrDefault(tl => tl.ActivitySlipId == line.ActivitySlipId);
                if (lineToRemove != null) slipTransaction.TransactionLines.Remove(lineToRemove);
            }
        }

        /// <summary>
        /// Slip lines are matched by reference equality with the source line's business object and
        /// redirected to the target's business object, so a copied line stays tied to its slip.
        /// </summary>
        private void ChangeActivitySlipTransactionLineReference(IUIEnterSalesLineBase to, IUIEnterSalesLineBase from)
        {
            if (ActivitySlipTransaction != null &&
                ActivitySlipTransaction.TransactionLines.Count > 0)
            {
                ActivitySlipTransaction.TransactionLines
                    .Where(l => ReferenceEquals(l.SaleTimeBillingLineReference, from.BusinessObject))
                    .ForEach(l => l.SaleTimeBillingLineReference = to.BusinessObject);
            }
        }

        /// <summary>
        /// Drops every tracked slip line whose line reference is this line's business object. The
        /// loop runs from the end so RemoveAt does not shift entries not yet visited.
        /// </summary>
        protected void RemoveActivitySlipTransactionLinesReferenced(IUIEnterSalesLineBase line)
        {
            if (ActivitySlipTransaction == null) return;
            for (var i = ActivitySlipTransaction.TransactionLines.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(ActivitySlipTransaction.TransactionLines[i].SaleTimeBillingLineReference, line.BusinessObject))
                {
                    ActivitySlipTransaction.TransactionLines.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Created on first access and reused. ActivityService and TaxCodeService below follow the
        /// same pattern, while LocalService creates a new service on every read.
        /// </summary>
        protected IActivitySlipTransactionService ActivitySlipTransactionService =>
            _activitySlipTransactionService ??
            (_activitySlipTransactionService =
                Context.CreateService<IActivitySlipTransactionService>(false));

        protected IActivityService ActivityService =>
          _activityService ??
          (_activityService =
              Context.CreateService<IIntActivityService>(false));

        protected ITaxCodeService TaxCodeService =>
            _taxCodeService ??
            (_taxCodeService =
                Context.CreateService<ITaxCodeService>(false));

        protected ISaleEventServiceLocalTax LocalService => Context.CreateService<ISaleEventServiceLocalTax>(false);

        #endregion

        /// <summary>
        /// Uses the data record's card lookup, or the passed record's card when the data record has
        /// none. The card is handed to SetCardForAddress with true, for addresses that refer to a
        /// card.
        /// </summary>
        protected void SetSelectedCardAddressDetails(IUISalesRegister saleEvent)
        {
            // set the cardLookup for the address, if the ship to address is a card address.
            var card = SelectedCardLookup;
            if (card == null && saleEvent.Card != null)
            {
                card = saleEvent.Card;
            }
            saleEvent.SetCardForAddress(card, true);
        }

        /// <summary>
        /// Checks the bank account first and shows at most one prompt per call. A missing
        /// undeposited funds account is only reported when the bank account is present.
        /// </summary>
        public void SetupValidation(IUIViewPresenter uiViewPresenter)
        {
            if (DefaultElectronicAccountId == null)
            {
                ProcessBlankLinkedAccounts(Languages.LinkedAccount_NoElectronicPaymentAccount, uiViewPresenter);
            }
            else if (DefaultUndepositedAccountId == null)
            {
                ProcessBlankLinkedAccounts(Languages.LinkedAccount_NoUndepositedFundsAccount, uiViewPresenter);
            }
        }

        /// <summary>
        /// Shows the alert and then opens the linked accounts dialog. The context's cached objects
        /// are reset after the dialog call.
        /// </summary>
        private void ProcessBlankLinkedAccounts(string message, IUIViewPresenter uiViewPresenter)
        {
            _messageBoxAlert.Show(MessageBoxAlertType.Alert, message, MessageBoxAlertButtons.OK);
            uiViewPresenter.ShowUIViewDialog(UIViewType.LinkedAccounts, EntityInfo.Empty);
            Context.ResetCachedObjects();
        }
        

        public void Publish(IEnterSalesPublishEvent publishEvent)
        {
            // Forwards the event unchanged to the application-wide publisher.
            UIContext.EventPublisher.Publish(publishEvent);
        }

        /// <summary>
        /// Closes quote if deleted, if current quote is being converted. This function only exist on entersales controllas for quote and invoice
        /// </summary>
        public void CloseQuoteViewIfDeleted(IUIViewPresenter viewPresenter)
        {
            if (!Context.CompanyPreferences.DeleteInvoiceQuote)
            {
                return;
            }

            var parameters = EntInfo.Parameters;
            if (parameters == null || parameters.Length < 4)
            {
                return;
            }

            if(EntInfo.GetParameter(3, SaleRegisterLoadAction.NoAction) 
                is SaleRegisterLoadAction.ConvertQuoteToOrder or SaleRegisterLoadAction.ConvertQuoteToInvoice)
            {
                var quoteId = EntInfo.GetParameter(1, 0);
                viewPresenter.CloseEntityFormIfOpen(UIViewType.SaleQuoteView, typeof(UISaleQuote), quoteId);
            }
        }

        /// <summary>
        /// Returns true if DataRecord has payments in the BusObj.PaymentAllocations
        /// Is expected to be overridden Cheques/DD and Orders
        /// </summary>
        public virtual bool HasPayments() { return false; }

        /// <summary>
        /// Determines if the following transaction properties should be editable:
        ///     <list type="bullet">
        ///         <item>Account</item>
        ///         <item>Currency</item>
        ///         <item>Exchange rate</item>
        ///     </list>
        /// </summary>
        public virtual bool CurrencyAndExchangeRateAreEditable =>
            !HasPayments()
            && !InReversalMode
            && (EntInfo.Mode == EditMode.Insert
                || (EntInfo.Mode == EditMode.Update && !TransactionsCantBeChanged));

        #region Telemetry

        /// <summary>
        /// This method will store the UI data input upon encountering the controller's BeforeSave.
        /// This method stores the UI data inputs for tracking purposes.
        /// </summary>
        public virtual void StoreUIDataInput() { }


        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // The online payment registration set is refreshed after each successful save, so
            // later reads of registration status see fresh data.
            Context.RefreshCache(SetType.OnlinePaymentRegistrationSetType);
        }

        /// <summary>
        /// Sends one telemetry event for a sale action with a dictionary of string values. Orders
        /// and quotes skip Recur and Quick entirely. Save adds the exchange rate flags. Invoices
        /// add online payment flags and, except for Quick, the UID and payment schedule details.
        /// The currency code is added only for foreign transactions.
        /// </summary>
        public void TrackTransaction(
            TrackableMetricValue.TransactionAction action,
            EnterSalesFormType salesFormType,
            bool isForeignTransaction,
            string currencyCode,
            bool? onlinePaymentEnabled = null,
            bool? useLiveRate = null,
            bool? isUsingCustomRate = null,
            long? durationInMilliseconds = null,
            bool? bPayStatus = null,
            bool? surchargeEnabled = null,
            bool? paymentScheduleButtonClicked = null,
            IList<IInvoicePaymentSchedule> schedules = null)
        {
            var transactionLayoutType = GetCurrentLayoutType();

            // Orders and quotes are not tracked for recurring or quick actions; only invoices
            // report those.
            if (salesFormType != EnterSalesFormType.SaleEvent &&
                action is TrackableMetricValue.TransactionAction.Recur or TrackableMetricValue.TransactionAction.Quick)
                return; // don't track activity for these actions

            var trackedData = new Dictionary<string, string>
                              {
                                  {
                                      "TransactionType",
                                      TransactionType.Sale.ToString()
                                  },
                                  {
                                      "IsForeignTransaction", isForeignTransaction.ToString()
                                  },
                                  {
                                      "TransactionLayoutType", transactionLayoutType.ToString()
                                  },
                                  {
                                      "SalesType", salesFormType.ToString()
                                  },
                                  {
                                      "TransactionId", SavedId.ToString()
                                  }
                              };

            if (action == TrackableMetricValue.TransactionAction.Save)
            {
                // Global rate means the live and custom flags are equal on a foreign sale. For
                // example, both false gives true, and both null also gives true because null
                // equals null for nullable bools. A local sale always gives false.
                var isUsingGlobalRate = isUsingCustomRate == useLiveRate && isForeignTransaction;
                trackedData.Add("UseLiveRate", useLiveRate.ToString());
                trackedData.Add("UseCustomRate", isUsingCustomRate.ToString());
                trackedData.Add("UseGlobalRate", isUsingGlobalRate.ToString());
            }

            if (salesFormType == EnterSalesFormType.SaleEvent) // these fields only apply to invoices
            {
                if (action is TrackableMetricValue.TransactionAction.Save or TrackableMetricValue.TransactionAction.Recur or TrackableMetricValue.TransactionAction.Quick)
                {
                    // A missing online payment flag is treated as enabled.
                    bool isOnlinePaymentEnabled = onlinePaymentEnabled ?? true;
                    // Quick actions leave out the UID and schedule fields.
                    if (action != TrackableMetricValue.TransactionAction.Quick)
                    {
                        trackedData.Add("TransactionUid", SavedUId.ToString());
                        bool isPaymentScheduleButtonClicked = paymentScheduleButtonClicked ?? false;
                        trackedData.Add("isSplitPaymentButtonClicked", isPaymentScheduleButtonClicked.ToString());
                        bool hasPartialPayments = schedules != null && schedules.Any();
                        trackedData.Add("hasPartPaymentsFlag", hasPartialPayments.ToString());
                        trackedData.Add("paymentPlanType", DeterminePaymentPlanType(schedules));
                        trackedData.Add("paymentSchedules", SerializePaymentSchedulesToJson(schedules));
                    }

                    var onlinePaymentsRegistrationStatus = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
                    // Reported as enabled in the invoice only when the merchant is registered and
                    // the invoice flag is on.
                    var isOnlineInvoicePaymentEnabled = onlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered && isOnlinePaymentEnabled;
                    trackedData.Add("isOnlinePaymentsEnabledInInvoice", isOnlinePaymentEnabled.ToString());
                    trackedData.Add("onlinePaymentsRegistrationStatus", onlinePaymentsRegistrationStatus.ToString());
                    trackedData.Add("OnlineInvoicePaymentEnabled", isOnlineInvoicePaymentEnabled.ToString());

                    // BPay and surcharge keys appear only when the caller supplied a value.
                    if (bPayStatus != null)
                    {
                        trackedData.Add("BPayEnabled", bPayStatus.ToString());
                    }

                    if (surchargeEnabled != null)
                    {
                        trackedData.Add("SurchargeEnabled", surchargeEnabled.ToString());
                    }
                }
            }

            // Add currency code only if foreign transaction
            if (isForeignTransaction)
            {
                trackedData.Add("CurrencyCode", currencyCode);
            }

            // Lazy.Value creates the tracking helper on this first use if needed.
            _trackingHelper.Value.TelemetryTracker.TrackTransaction(action, trackedData, durationInMilliseconds);
        }

        /// <summary>
        /// Returns the text "null" for no schedules. Otherwise it returns "deposit" or
        /// "instalments" according to PaymentScheduleHelper.
        /// </summary>
        private string DeterminePaymentPlanType(IList<IInvoicePaymentSchedule> schedules)
        {
            if (schedules == null || schedules.Count == 0)
            {
                return "null";
            }

            return PaymentScheduleHelper.IsDepositSchedules(schedules) ? "deposit" : "instalments";
        }

        /// <summary>
        /// Serializes payment schedules to JSON format matching the structure expected by frontend telemetry.
        /// Returns "null" if there are no schedules.
        /// </summary>
        private string SerializePaymentSchedulesToJson(IList<IInvoicePaymentSchedule> schedules)
        {
            if (schedules == null || schedules.Count == 0)
            {
                return "null";
            }

            // Determine the type (percentage or amount)
            var firstSchedule = schedules.OrderBy(s => s.InstallmentNumber).First();
            var type = firstSchedule.Type == InvoicePaymentScheduleType.Percentage ? "percentage" : "amount";

            // Calculate invoice total for percentage calculation
            var invoiceTotal = schedules.Sum(s => s.ReceivableAmount);

            // Create the schedule array with calculated percentages if needed
            var scheduleData = schedules.Select(s => new
            {
                installmentNumber = s.InstallmentNumber,
                description = s.Description,
                receivableAmount = s.ReceivableAmount,
                receivablePercentage = type == "percentage" ? Math.Round((s.ReceivableAmount / invoiceTotal * 100), 2) : 0.00m,
                dueDate = s.DueDate?.ToString("yyyy-MM-dd"),
                scheduleStatus = s.ScheduleStatus.ToString()
            });

            var result = new
            {
                type = type,
                schedules = scheduleData
            };

            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Undoes the most recent link made in this view (the last linked document, else the
        /// primary one). Only documents carrying an "inTrayId" relationship qualify. Success means
        /// the context returned a non-null, empty result list; the in-tray is then refreshed. Any
        /// exception gives false.
        /// </summary>
        public bool UnlinkDocument()
        {
            var documentToUnlink = LinkedDocumentContainer?.LastLinkedDocument ?? LinkedDocumentContainer?.LinkedDocument;
            if (documentToUnlink == null || !LinkedDocumentContainer.DidLinkDocument || documentToUnlink.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true)
            {
                // Do nothing if no document was uploaded in this view.
                return false;
            }

            try
            {
                var results = Context.UnlinkDocument(documentToUnlink);
                // A null result list counts as failure, and so does a non-empty one.
                var result = results != null && !results.Any();
                if (result)
                {
                    FireInTrayRefreshListNotification();
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return false;
        }

        protected static void FireInTrayRefreshListNotification()
        {
            // Sends a refresh without details, unlike the notifications from initialisation and
            // linking that carry a count and key.
            UIContext.FireInTrayNotification(InTrayNotificationType.RefreshInTray);
        }

        /// <summary>
        /// Every subscribed controller receives every notification. Only those whose relationship
        /// value equals this record's UID text act on it. A deletion removes matching documents and
        /// shows the next one or nothing. An unlink request either makes the document the only link
        /// (when none is shown) or appends it. Refresh is ignored, and unknown types throw.
        /// </summary>
        public virtual void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details)
        {
            // Without a record UID no notification can be matched, so the case is logged and
            // ignored.
            if (!DataRecordUID.HasValue)
            {
                Logger.Error("Cannot process InTray notification: Data record identifier is missing.");
                return;
            }

            // Exit if the notification is not for this data record.
            if (details?.Relationship == null || details.Relationship.Value != DataRecordUID.ToString())
            {
                return;
            }

            if (LinkedDocumentContainer == null)
            {
                return;
            }

            switch (type)
            {
                case InTrayNotificationType.DocumentDeleted:
                    // Removes every document whose id, or whose "inTrayId" relationship, equals
                    // the deleted document's uid. The first remaining one becomes the primary
                    // link.
                    LinkedDocumentContainer.LinkedDocuments = LinkedDocumentContainer.LinkedDocuments
                        .Where(d => !MatchesUid(d, details.DocumentUid))
                        .ToArray();
                    var first = LinkedDocumentContainer.LinkedDocuments.FirstOrDefault();
                    LinkedDocumentContainer.LinkedDocument = GetLinkedDocument(first);
                    if (first == null)
                    {
                        // With nothing left, the thumbnail is cleared and the view is notified
                        // directly, since no background load will run.
                        InTrayDocument = null;
                        FnNotify?.Invoke();
                    }
                    else
                    {
                        InTrayDocument = new UIDocument(first)
                        {
                            SourceImage = Resources.Resources.Spinner_WhiteBackground
                        };
                        LoadInTrayDocumentThumbnailInBackground(LinkedDocumentContainer);
                    }

                    break;
                case InTrayNotificationType.UnlinkRequested:
                    if (details.Document != null)
                    {
                        // When no document is currently linked, the returned document becomes the
                        // single link and keeps its own image, so no thumbnail download is
                        // started.
                        if (LinkedDocumentContainer.LinkedDocument?.Document == null)
                        {
                            LinkedDocumentContainer.LinkedDocuments = new[] { details.Document };
                            LinkedDocumentContainer.LinkedDocument = GetLinkedDocument(details.Document);
                            InTrayDocument = new UIDocument(details.Document)
                            {
                                SourceImage = details.Document.SourceImage
                            };
                            FnNotify?.Invoke();
                            break;
                        }
                    }

                    if (details.Document == null) // intray was deleted, no unlink needed
                    {
                        break;
                    }
                    
                    // Otherwise the returned document is appended to the existing links without
                    // changing which one is shown.
                    LinkedDocumentContainer.LinkedDocuments = LinkedDocumentContainer.LinkedDocuments
                        .Concat(Enumerable.Repeat(details.Document, 1))
                        .ToArray();
                    break;
                case InTrayNotificationType.RefreshInTray:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Relationships must be non-null when DocumentId does not match, because Any is called on
        /// it directly.
        /// </summary>
        private static bool MatchesUid(IDocument document, string uid)
        {
            return document.DocumentId == uid ||
                   document.Relationships.Any(r => r.Key == "inTrayId" && r.Value == uid);
        }

        /// <summary>
        /// Builds the record that ties a document to this sale: business event id and UID, document
        /// id, document type from the form type, and lifecycle id. A null document gives null. A
        /// DocumentId that is null maps to Guid.Empty, while a non-Guid string makes Guid.Parse
        /// throw FormatException.
        /// </summary>
        protected virtual ILinkedDocument GetLinkedDocument(IDocument document)
        {
            if (document == null)
            {
                return null;
            }

            var linkedDocument = ARLiveDynamicType<ILinkedDocument>.NewInstance();
            try
            {
                // Any exception while reading the record id is swallowed, leaving BusinessEventId
                // at its default.
                linkedDocument.BusinessEventId = DataRecord?.Id ?? 0;
            }
            catch
            {
            }

            //check if documentUid is empty. IF it is empty, set it to empty
            linkedDocument.DocumentId = Guid.Parse(document.DocumentId ?? Guid.Empty.ToString());
            linkedDocument.Document = document;
            // Quote, order and invoice forms map to their in-tray document types; any other form
            // type throws ArgumentOutOfRangeException.
            switch (Context.SaleFormType)
            {
                case EnterSalesFormType.SaleQuote:
                    linkedDocument.DocType = InTrayDocumentType.SalesQuote;
                    break;
                case EnterSalesFormType.SaleOrder:
                    linkedDocument.DocType = InTrayDocumentType.SalesOrder;
                    break;
                case EnterSalesFormType.SaleEvent:
                    linkedDocument.DocType = InTrayDocumentType.Invoice;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            linkedDocument.BusinessEventUid = DataRecordUID.ToString();
            // The record's lifecycle id wins. Without it a new Guid is generated per call, so two
            // calls give different lifecycle ids.
            linkedDocument.BusinessEventLifecycleUid = DataRecordLifecycleUID ?? LifecycleUid();

            return linkedDocument;
        }

        protected virtual Guid LifecycleUid()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Downloads the thumbnail on a background task and applies it on the captured
        /// synchronization context. It must be called from a thread that has one, or
        /// FromCurrentSynchronizationContext throws. Callers set InTrayDocument first, because the
        /// task may read its DocumentId to find the thumbnail address.
        /// </summary>
        protected void LoadInTrayDocumentThumbnailInBackground(IConveyLinkedDocumentsContainer container)
        {
            // Start the download in a new task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Prefers the linked document's own thumbnail address and falls back to the
                    // context's metadata for the displayed document.
                    var uri = container.LinkedDocument?.Document?.ThumbnailUri ??
                              Context.GetDocumentMetadata(InTrayDocument.DocumentId)?.ThumbnailUri;

                    if (uri == null)
                    {
                        return null;
                    }

                    // The helper returns thumbnails keyed by address, so the image is read back
                    // with the same address; any failure yields null.
                    return new SmartBillsHelper().GetImageThumbnails(new List<string> { uri })[uri];


                }

                catch (Exception)
                {
                    return null;
                }

                // Continue updating the UI when the download is completed.
            }).ContinueWith(task =>
            {
                try
                {
                    // A null image leaves the spinner in place and skips the notification.
                    var bitmap = task.Result;
                    if (bitmap == null)
                    {
                        return;
                    }

                    // Replaces the spinner on the displayed document, then tells the view to
                    // redraw through FnNotify.
                    InTrayDocument.SourceImage = bitmap;
                    FnNotify?.Invoke();
                }
                catch (Exception)
                {
                    // There seem to some sort of intermittent deadlock - just leave the spinner if that happens.
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Registers the callback used after thumbnails load and linked documents change; a later
        /// call replaces the earlier one.
        /// </summary>
        public void SetThumbnailNotifier(
            Action fnNotify)
        {
            FnNotify = fnNotify;
        }

        public void TrackOpenSalesAttachmentWindow()
        {
            // With no record UID, the attachment telemetry is sent with the string form of
            // Guid.Empty as the transaction id; the three tracking methods below do the same.
            var transactionId = DataRecordUID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackOpenAttachmentWindow(transactionId);
        }

        public void TrackAddSalesAttachment(string fileSizeInKb, string fileType)
        {
            var transactionId = DataRecordUID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackAddAttachment(fileSizeInKb, fileType, transactionId);
        }

        public void TrackRemoveSalesAttachment(string fileSizeInKb, string fileType)
        {
            var transactionId = DataRecordUID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackRemoveAttachment(fileSizeInKb, fileType, transactionId);
        }

        public void TrackFailedToAttachDocument(NewDocumentState invalidState)
        {
            var transactionId = DataRecordUID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackFailedToAttachDocument(invalidState, transactionId);
        }

        public string ConvertFileSizeToKb(string fileSizeInBytes)
        {
            // Delegates the size conversion to DocumentHelper.
            return DocumentHelper.ConvertFileSizeToKb(fileSizeInBytes);
        }

        public bool IsInvalidDocumentState(NewDocumentState state)
        {
            // Delegates the state check to DocumentHelper.
            return DocumentHelper.IsInvalidDocumentState(state);
        }

        public void TrackPartialPaymentFakeDoor(PartialPaymentFakeDoorAction action)
        {
            // The tracked model records only whether the merchant is registered for online
            // payments.
            var hasOp = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered;

            var data = new PartialPaymentFakeDoorTrackableModel
                       {
                           MerchantHasOp = hasOp,
                       };

            _trackingHelper.Value.TelemetryTracker.TrackPartialPaymentFakeDoor(action, data);
        }

        #endregion
    }
}
