/*
 * Drives a purchase bill entry screen by building a new or loaded purchase event through a
 * container fetched from the context, prefilling it from an in-tray document's OCR data, and
 * writing the edited record back into the container before save. The entry parameters pick the
 * mode. OnAfterInitializedController handles opening from a scheduled event and editing a
 * schedule. GetNewItem and GetResetParameters handle conversion from a quote or order, and
 * OnAfterDataRecordCreated handles a record preset for a card. Linked in-tray documents are
 * unlinked through the context and kept in step by notifications this controller receives while
 * its view is open. Fields such as _lastEventIdRead, _convertedOrder, _bankAccountId and
 * _updateTemplateOnSave carry state from loading into the recap, cheque and save steps.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.Lines;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Accounting;
    using VALNEVIK.Huxley.API.Services.EventTemplates;
    using VALNEVIK.Huxley.ApplicationServices.Container;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
    using VALNEVIK.Huxley.UI.Controllers.Utils.Cards;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
    using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards;
    using VALNEVIK.Huxley.UI.Model.Facades.Common;
    using VALNEVIK.Huxley.UI.Model.Facades.Currency;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Facades.InTray;
    using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
    using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
    using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
    using VALNEVIK.Huxley.UI.Model.Interfaces;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.Utilities;
    using VALNEVIK.Huxley.Utilities.ARLive.Account;
    using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
    using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

    /// <summary>
    /// Controller for the "Enter Purchases Register" UI Control.
    /// </summary>
    public class EnterPurchasesBillController : EnterPurchasesControllerBase<IIntPurchaseEventService, IPurchaseEvent, UIPurchaseEventPaymentList, UIPurchaseEventPayment, IPurchaseEventTemplateService, IPurchaseEventTemplate>, ISupportLinkedDocumentPrefill, IReceiveInTrayNotification
    {
        /// <summary>
        /// Upper bound used when prefilling the supplier invoice identifier from OCR data; a longer
        /// OCR value keeps only its first 20 characters.
        /// </summary>
        public const int MaxSupplierInvoiceIdentifierLength = 20;
        /// <summary>
        /// Copied from the new bill container in GetNewItem, handed back to the container in
        /// SetContainerWithObjectsToProcess, and set to false after every successful save.
        /// </summary>
        private bool _updateTemplateOnSave;
        /// <summary>
        /// Action id of the schedule being edited; it is set only in the EditScheduledEvent case
        /// and passed to the container as ActionId on save, otherwise it stays 0.
        /// </summary>
        private int _actionId;
        /// <summary>
        /// Set to true by UnlinkAll; while true, GetDataObject does not throw RecordDoesNotExist
        /// when the container comes back without a purchase event.
        /// </summary>
        private bool IsUnlinkingDocuments;
        /// <summary>
        /// Comments longer than this are cut to their first 255 characters by
        /// DidSetInvoiceCommentOnDataRecord.
        /// </summary>
        public const int MaxCommentLength = 255;

        /// <summary>
        /// When false, a successful save leaves LastUsedComment and LastUsedDateOccurred as they
        /// were; LastUsedTaxInclusive is updated either way.
        /// </summary>
        public bool SetLastUsedParameters { get; set; } = true;

        /// <summary>
        /// Set after a quote or order conversion so EntityInfo_GetPurchaseRegisterLoadAction
        /// returns NoAction from then on, and later resets and saves use default reset parameters
        /// instead of converting the same source again.
        /// </summary>
        private bool _alreadyConverted;
        /// <summary>
        /// Order this bill was converted from; HasPayments, the paid-today defaults,
        /// CreatePayBillEvent and the received-item counts in OnAfterDataRecordCreated all depend
        /// on it.
        /// </summary>
        private IPurchaseOrder _convertedOrder;
        /// <summary>
        /// Quote this bill was converted from; it supplies the manual exchange rate for foreign
        /// quotes in OnAfterDataRecordCreated.
        /// </summary>
        private IPurchaseQuote _convertedQuote;
        /// <summary>
        /// Zero means no default was resolved yet; OnAfterDataRecordCreated looks the defaults up
        /// while it is zero, so a lookup that also yields 0 is retried on the next new record.
        /// </summary>
        private int _bankAccountId;
        private int _electronicPaymentsAccountId;
        /// <summary>
        /// Payment source flags, set together with the account ids and copied onto each new data
        /// record; CreatePayBillEvent picks the bank or electronic account from the record's
        /// IsBankAccount.
        /// </summary>
        private bool _isBank;
        private bool _isElectronicPayment;
        /// <summary>
        /// Raised by SetLayoutType only when a layout change crosses into or out of Misc, so that
        /// in Add mode the next event id is re-read from the matching sequence; cleared later in
        /// the same call.
        /// </summary>
        private bool _overrideRegenNextEventId;
        /// <summary>
        /// Taken from entry parameter slot 1 when a record is created for a preselected card, and
        /// exposed through PurchasesLoadAction.
        /// </summary>
        private PurchasesLoadActionParameter _purchasesLoadAction;
        private IPayBillEventService _payBillEventService;
        /// <summary>
        /// Cache for IsHybridLayout, filled on the first read once a data record exists.
        /// </summary>
        private bool? _isHybridLayout;
        /// <summary>
        /// Event id shown for the record. EventIdRead fills it from the container only while it is
        /// null. Loads, reversals and layout switches overwrite it.
        /// </summary>
        private string _lastEventIdRead;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterPurchasesBillController"/> class.
        /// </summary>
        public EnterPurchasesBillController() : this(new MessageBoxAlert(), new SmartBillsHelper(), TaskScheduler.FromCurrentSynchronizationContext())
        {
            // Only this parameterless constructor registers for in-tray notifications;
            // OnViewClosing removes the registration.
            UIContext.InTrayNotificationSubscribers.Add(this);
        }

        /// <summary>
        /// Takes its collaborators as arguments and passes them straight to the base; an instance
        /// built directly with it is not added to InTrayNotificationSubscribers and gets no
        /// ReceiveInTrayNotification calls from that list.
        /// </summary>
        public EnterPurchasesBillController(IMessageBoxAlert messageBoxAlert, ISmartBillsHelper smartBillsHelper, TaskScheduler taskScheduler)
            : base(messageBoxAlert, smartBillsHelper, taskScheduler)
        {
        }

        /// <summary>
        /// Re-reads and casts the context's current container on every access; an explicit cast to
        /// an incompatible container type throws InvalidCastException.
        /// </summary>
        private IPurchaseBillContainer Container => (IPurchaseBillContainer)Context.GetContainerObject();

        /// <summary>
        /// Clears recurring and template state, then inspects EntInfo.Parameters. Slot 1 must be an
        /// IScheduleList of type PurchaseInvoice and slot 2 a PurchaseBillActionParameter;
        /// otherwise the controller stays in plain entry mode. Both recognised actions set
        /// MustExitOnSave, so the view closes after a single save.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // Cleared before any parameter check so that every early return leaves a plain new
            // bill rather than state from a previous initialisation.
            LoadRecurringOnGetNewItem = false;
            RecurringSource = null;
            IsInEditTemplateMode = false;
            // Fewer than three parameters means there is no schedule context; for example, the
            // two-element array used when opening from the in-tray stops here.
            if (EntInfo.Parameters == null || EntInfo.Parameters.Length < 3)
            {
                return;
            }

            var scheduleEvtTemp = EntInfo.Parameters[1] as IScheduleList;
            if (scheduleEvtTemp == null || !(EntInfo.Parameters[2] is PurchaseBillActionParameter))
            {
                return;
            }

            if (scheduleEvtTemp.TemplateType != TemplateType.PurchaseInvoice)
            {
                return;
            }

            switch ((PurchaseBillActionParameter)EntInfo.Parameters[2])
            {
                // LoadRecurringOnGetNewItem makes GetResetParameters take its LoadFromSchedule
                // branch with this schedule's ActionId.
                case PurchaseBillActionParameter.EnterTransactionFromScheduledEvent:
                    RecurringSource = scheduleEvtTemp;
                    IsInRecurringMode = true;
                    LoadRecurringOnGetNewItem = true;
                    MustExitOnSave = true;
                    break;
                // Template edits load through GetDataObject using EditTemplateSource.ActionId, not
                // EntInfo.Id, and _actionId is sent back to the container on save.
                case PurchaseBillActionParameter.EditScheduledEvent:
                    _actionId = scheduleEvtTemp.ActionId;
                    EditTemplateSource = scheduleEvtTemp;
                    IsInEditTemplateMode = true;
                    MustExitOnSave = true;
                    break;
            }
        }

        /// <summary>
        /// Unlinks the most recently linked document, or the current one when there is no last one.
        /// It acts only when this session linked the document and the document has an "inTrayId"
        /// relationship. The result is true only when the context returns an empty collection, and
        /// only then is the in-tray list told to refresh. A null result or any exception gives
        /// false.
        /// </summary>
        public override bool UnlinkDocument()
        {
            var linkedDocument = LinkedDocumentContainer?.LastLinkedDocument ??
                                 LinkedDocumentContainer?.LinkedDocument;

            // Comparing the nullable Any result with true treats a missing Document or
            // Relationships the same as having no "inTrayId" relationship.
            if (linkedDocument is null ||
                !LinkedDocumentContainer.DidLinkDocument ||
                linkedDocument.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true)
            {
                return false;
            }
            try
            {
                var results = Context.UnlinkDocument(linkedDocument);

                // A non-empty result collection counts as failure, and so does a null one.
                var unlinkResult = results != null && !results.Any();
                if (unlinkResult)
                {
                    FireInTrayRefreshListNotification();
                }

                return unlinkResult;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Success means the context's unlink returned an empty sequence, the same test
        /// UnlinkDocument applies; UnlinkAll calls this once per document.
        /// </summary>
        public override bool DoUnlink(ILinkedDocument document)
        {
            return !Context.UnlinkDocument(document).Any();
        }

        /// <summary>
        /// Unlinks every linked document that has an "inTrayId" relationship, then sends a single
        /// in-tray refresh for the whole batch.
        /// </summary>
        public override void UnlinkAll()
        {
            IsUnlinkingDocuments = true;
            // A null container or document list ends the method before any refresh is sent.
            var ds = LinkedDocumentContainer?.LinkedDocuments?.Where(d =>
                d.Relationships.Any(r => r.Key == "inTrayId"));

            if (ds == null)
            {
                return;
            }

            foreach (var d in ds)
            {
                var lnkDoc = GetLinkedDocument(d);
                // The linked document's id is replaced with the Guid stored under "inTrayId"
                // before the unlink; Guid.Parse throws FormatException if that value is not a
                // Guid.
                var uid = Guid.Parse(lnkDoc.Document.Relationships.First(r => r.Key == "inTrayId").Value);
                lnkDoc.DocumentId = uid;
                DoUnlink(lnkDoc);
            }

            // Fires even when no document matched the filter, as long as the document list
            // existed.
            FireInTrayRefreshListNotification();
        }

        protected override void OnViewClosing()
        {
            // Pairs with the subscription in the parameterless constructor; removing it before the
            // base teardown stops notifications from reaching a closing view.
            UIContext.InTrayNotificationSubscribers.Remove(this);
            base.OnViewClosing();
        }

        /// <summary>
        /// Returns the linked documents of the saved bill named by EntInfo.Id. A null id, an id
        /// that Convert.ToInt32 cannot convert, or id 0 gives an empty container instead of a
        /// lookup. For example, Id "abc" makes Convert throw FormatException, which is caught, and
        /// the empty container is returned.
        /// </summary>
        public override IConveyLinkedDocumentsContainer GetLinkedDocumentConveyingContainer()
        {
            if (EntInfo.Id == null)
            {
                return EmptyContainer();
            }

            int purchaseId;
            try
            {
                purchaseId = Convert.ToInt32(EntInfo.Id);
                if (purchaseId == 0)
                {
                    return EmptyContainer();
                }
            }
            catch (Exception)
            {
                return EmptyContainer();
            }

            // The bill container is fetched by id with both boolean flags false and action id 0,
            // the same argument pattern GetDataObject uses for an ordinary load.
            return Context.GetLinkedDocuments(Context.GetPurchaseBillContainerById(purchaseId, false, false, 0));
        }

        /// <summary>
        /// Produces a container whose LinkedDocuments is an empty array, so callers can enumerate
        /// it without a null check.
        /// </summary>
        private static IConveyLinkedDocumentsContainer EmptyContainer()
        {
            var container = ARLiveDynamicType<IConveyLinkedDocumentsContainer>.NewInstance();
            container.LinkedDocuments = new IDocument[0];
            return container;
        }

        /// <summary>
        /// Gets a value to indicate if the data record was loaded from In Tray document.
        /// </summary>
        public bool WasLoadedFromInTray => EntInfo.Mode == EditMode.Add && EntInfo.Parameters is { Length: 2 } &&
                                           EntInfo.Parameters[1] is UIDocument;

        /// <summary>
        /// True when OCR data exists and at least one of Abn, invoice number, invoice date or
        /// invoice amount is non-blank, or there is at least one line item. For example, data
        /// holding only the invoice number "A1" gives true.
        /// </summary>
        public bool HasPreFillData
        {
            get
            {
                if (InTrayDocument == null || InTrayDocument.OcrData == null)
                {
                    return false;
                }

                return !(string.IsNullOrWhiteSpace(InTrayDocument.OcrData.Abn) &&
                       string.IsNullOrWhiteSpace(InTrayDocument.OcrData.InvoiceNumber) &&
                       string.IsNullOrWhiteSpace(InTrayDocument.OcrData.InvoiceDate) &&
                       string.IsNullOrWhiteSpace(InTrayDocument.OcrData.InvoiceAmount) &&
                       InTrayDocument.OcrData.LineItems.Count <= 0);
            }
        }

        /// <summary>
        /// Set by PrefillAdditionalDetailsFromInTrayData when it finishes. While it is true that
        /// method returns false without touching the record, so the prefill runs once per
        /// controller.
        /// </summary>
        public bool HasPreFilledData { get; set; }

        /// <summary>
        /// For a bill converted from an order, checks the order's paid-to-date, in foreign currency
        /// when the order has one. A new unconverted bill has no payments. A loaded bill checks its
        /// own paid-to-date fields the same way.
        /// </summary>
        public override bool HasPayments()
        {
            if (_convertedOrder != null)
            {
                return (_convertedOrder.ForeignCurrencyId.HasValue ? _convertedOrder.PaidToDateForeign : _convertedOrder.PaidToDate.Value) != decimal.Zero;
            }

            if (EntInfo.Mode == EditMode.Add)
            {
                return false;
            }

            return (DataRecord.ForeignCurrencyId.HasValue ? DataRecord.PaidToDateForeign : DataRecord.PaidToDate) != decimal.Zero;
        }

        /// <summary>
        /// Runs only in Add mode when OCR data carries an Abn. Both sides are reduced to letters
        /// and digits before comparing. In the AU region the card's Abn is compared, elsewhere its
        /// TaxIdNumber. For example, OCR "12 345-678 901" and a card Abn "12345678901" both become
        /// "12345678901" and match. The first matching card wins, and no match leaves the record
        /// unchanged.
        /// </summary>
        public void PrefillSupplierFromOcrDataIfPossible(IEnumerable<UICardLookup> supplierCards)
        {
            if (EntInfo.Mode != EditMode.Add || InTrayDocument == null || InTrayDocument.OcrData == null)
            {
                return;
            }

            var ocrAbn = InTrayDocument.OcrData.Abn;
            if (string.IsNullOrEmpty(ocrAbn))
            {
                return;
            }

            var card = supplierCards.FirstOrDefault(
                lookup => string.Equals(
                    ComplianceRegion != ComplianceRegion.AU
                        ? StringUtility.RemoveAllNonAlphanumericCharacters(lookup.TaxIdNumber)
                        : StringUtility.RemoveAllNonAlphanumericCharacters(lookup.Abn),
                    StringUtility.RemoveAllNonAlphanumericCharacters(ocrAbn)));

            if (card == null)
            {
                return;
            }

            SetSupplierCardOnDataRecord(card);
            PreFillFieldIndicatorState.HasPreFilledSupplier = true;
            // Read after the card is set so IsTaxReportable can look at the newly chosen supplier.
            DataRecord.TaxablePaymentsReporting = IsTaxReportable;
        }

        /// <summary>
        /// Raw OCR Abn, null when there is no in-tray document or no OCR data; UpdateSupplierAbn
        /// formats it before it reaches the container.
        /// </summary>
        public string OcrAbn => InTrayDocument?.OcrData?.Abn;

        /// <summary>
        /// Fills the date, invoice number, comment and lines from OCR data, validates EventId and
        /// SupplierInvoiceIdentifier, and sets HasPreFilledData so repeated calls return false.
        /// Lines come from one of three paths. Non-API data without line items gives one
        /// tax-inclusive line from InvoiceAmount. API data without line items gives one line from
        /// its totals. API data with items gives one line per item. Non-API data with line items
        /// adds no lines.
        /// </summary>
        public bool PrefillAdditionalDetailsFromInTrayData()
        {
            DataRecord.SuppressUIPropertyChanged = true;
            // Property change events are suppressed while prefilling and turned back on at the
            // end, including on an early return.
            System.Threading.Thread.Sleep(1000);

            // Returns false without changing the record when the prefill already ran or there is
            // no OCR data.
            if (HasPreFilledData || InTrayDocument == null || InTrayDocument.OcrData == null)
            {
                DataRecord.SuppressUIPropertyChanged = false;
                return false;
            }

            var ocrData = InTrayDocument.OcrData;

            if (!string.IsNullOrWhiteSpace(ocrData.InvoiceDate))
            {
                try
                {
                    // Parsing uses the current culture, so the same OCR text can give different
                    // dates under different regional settings. A parse failure is logged, the date
                    // stays as it was, and the rest of the prefill continues.
                    var parsedDate = DateTime.Parse(ocrData.InvoiceDate, CultureInfo.CurrentCulture, DateTimeStyles.None);
                    SetSupplierInvoiceDateOnDataRecord(parsedDate);
                    PreFillFieldIndicatorState.HasPreFilledInvoiceDate = true;
                }
                catch (Exception ex)
                {
                    var exceptionString = $"Could not convert Invoice Date from OCR Data '{ocrData.InvoiceDate}'";
                    Logger.ErrorException(exceptionString, ex);
                }
            }

            if (!string.IsNullOrWhiteSpace(ocrData.InvoiceNumber))
            {
                // For example, a 25-character invoice number keeps its first 20 characters.
                var invoiceNo = ocrData.InvoiceNumber.Length <= MaxSupplierInvoiceIdentifierLength ?
                    ocrData.InvoiceNumber :
                    ocrData.InvoiceNumber.Substring(0, MaxSupplierInvoiceIdentifierLength);
                SetSupplierInvoiceIdentifierOnDataRecord(invoiceNo);
                PreFillFieldIndicatorState.HasPreFilledInvoiceNumber = true;
            }

            // The comment indicator is true only when a non-blank OCR comment was actually
            // written.
            PreFillFieldIndicatorState.HasPreFilledInvoiceComment = DidSetInvoiceCommentOnDataRecord(ocrData.Comment);

            if (ocrData.LineItems == null || ocrData.LineItems.Count == 0)
            {
                // The amount is parsed with the current culture and divided by 100, then entered
                // as a single tax-inclusive line; for example, "12345" becomes a line of 123.45.
                // An unparsable amount adds no line and leaves IsTaxInclusive as it was.
                if (!ocrData.IsFromAPI && !string.IsNullOrWhiteSpace(ocrData.InvoiceAmount))
                {
                    decimal invoiceAmount;
                    if (decimal.TryParse(ocrData.InvoiceAmount, out invoiceAmount))
                    {
                        DataRecord.IsTaxInclusive = true;
                        PreFillFieldIndicatorState.HasPreFilledTaxInclusive = true;
                        this.SetSingleLine(invoiceAmount / 100);
                    }
                }
                else if (ocrData.IsFromAPI && ocrData.TotalAmount != 0)
                {
                    DataRecord.IsTaxInclusive = ocrData.IsTaxInclusive;
                    PreFillFieldIndicatorState.HasPreFilledTaxInclusive = true;
                    if (DataRecord.IsTaxInclusive)
                    {
                        this.SetSingleLine(ocrData.TotalAmount / 100);
                    }
                    else
                    {
                        this.SetSingleLine(ocrData.TotalAmountExcludingTax / 100);
                    }
                }
            }
            else if (ocrData.IsFromAPI)
            {
                // The tax mode is set before the lines are added, so the new lines are entered
                // under the OCR mode.
                DataRecord.IsTaxInclusive =
                    ocrData.IsTaxInclusive;
                // If any existing line is already an in-tray prefill line, no item is added, which
                // prevents duplicate lines on a repeated pass. Otherwise item n is inserted at
                // index n, so the OCR order is kept at the top.
                if (!DataRecord.Lines.Any(DataRecordAlreadyHasPrefillLine))
                {
                    for (var index = 0; index < ocrData.LineItems.Count; index++)
                    {
                        var lineItem = ocrData.LineItems[index];
                        this.SetLine(index, lineItem);
                    }
                }
            }

            // Only these two fields are validated after the prefill, not the whole record.
            Validate(GetDataRecord(), new List<string> { "EventId", "SupplierInvoiceIdentifier" });
            DataRecord.SuppressUIPropertyChanged = false;
            HasPreFilledData = true;
            return true;
        }

        private void SetSupplierCardOnDataRecord(UICardLookup card)
        {
            DataRecord.Card = card;
        }

        private void SetSupplierInvoiceIdentifierOnDataRecord(string supplierInvoiceIdentifier)
        {
            DataRecord.SupplierInvoiceIdentifier = supplierInvoiceIdentifier;
        }

        /// <summary>
        /// Returns whether a comment was written; a blank comment leaves the existing one in place.
        /// For example, a 300-character comment is stored as its first 255 characters.
        /// </summary>
        private bool DidSetInvoiceCommentOnDataRecord(string comment)
        {
            if (string.IsNullOrWhiteSpace(comment))
            {
                return false;
            }

            DataRecord.Comment = comment.Length > MaxCommentLength ? comment.Substring(0, MaxCommentLength) : comment;
            return true;
        }

        private void SetSupplierInvoiceDateOnDataRecord(DateTime supplierInvoiceDate)
        {
            DataRecord.DateOccurred = supplierInvoiceDate;
        }

        /// <summary>
        /// Inserts one new line at the top in the current layout and flags it as an in-tray prefill
        /// line. It does nothing when there is no record or line list, or when a prefill line
        /// already exists. Item layouts get a unit count of 1 at the given unit amount. Other
        /// layouts get a prefill amount and the supplier's expense account. Both take the
        /// supplier's tax code only when the selected card opts in.
        /// </summary>
        internal void SetSingleLine(decimal amount)
        {
            if (DataRecord == null)
            {
                return;
            }

            if (DataRecord.Lines == null)
            {
                return;
            }

            // The duplicate guard looks at flagged UIPurchaseEventLine rows, as defined in
            // DataRecordAlreadyHasPrefillLine.
            if (DataRecord.Lines.Any(DataRecordAlreadyHasPrefillLine))
            {
                return;
            }

            var line = GetNewLine(GetCurrentLayoutType());
            // The line is inserted before its fields are set, so it is already in the collection
            // when its amount and codes change.
            this.DataRecord.Lines.PerformInsertItem(0, line);

            if (GetCurrentLayoutType() == LayoutType.Items)
            {
                var itemLine = line as UIPurchaseEventItemLine;

                if (itemLine == null)
                {
                    return;
                }

                itemLine.UnitCount = 1;
                itemLine.UnitAmount = amount;
                itemLine.HasPreFillAmount = true;
                // Reading OcrData here needs InTrayDocument and its OcrData to be present; within
                // this class the method is reached only after
                // PrefillAdditionalDetailsFromInTrayData has checked both.
                itemLine.IsPrefillFromAPI = this.InTrayDocument.OcrData.IsFromAPI;
                itemLine.IsInTrayDataFillLine = true;

                // Without a selected supplier no tax code is taken from buying details.
                if (this.SelectedCard == null || !this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
                {
                    return;
                }

                itemLine.TaxCode = this.SelectedCard.BuyingDetails.TaxCode;
                itemLine.HasPreFillTaxCode = true;
            }
            else
            {
                var financialLine = line as UIPurchaseEventLine;

                if (financialLine == null)
                {
                    return;
                }

                financialLine.SetPrefillAmount(amount);
                financialLine.IsPrefillFromAPI = this.InTrayDocument.OcrData.IsFromAPI;
                financialLine.IsInTrayDataFillLine = true;

                if (this.SelectedCard == null)
                {
                    return;
                }

                // The expense account is applied before the tax-code check, so it stays even when
                // the supplier does not use its own tax code.
                if (this.SelectedCard.BuyingDetails.ExpenseAccountId.HasValue)
                {
                    financialLine.Account = this.SelectedCard.BuyingDetails.ExpenseAccount;
                }

                if (!this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
                {
                    return;
                }

                financialLine.TaxCode = this.SelectedCard.BuyingDetails.TaxCode;
                financialLine.HasPreFillTaxCode = true;
            }
        }

        /// <summary>
        /// Only UIPurchaseEventLine rows with IsInTrayDataFillLine set count as prefill lines;
        /// other line types fail the cast and never match.
        /// </summary>
        private static bool DataRecordAlreadyHasPrefillLine(UIPurchaseEventLineBase line)
        {
            var purchaseEventLine = line as UIPurchaseEventLine;
            return purchaseEventLine != null && purchaseEventLine.IsInTrayDataFillLine;
        }

        /// <summary>
        /// Inserts a new line at index and fills it from one OCR line item. The item, job, tax code
        /// and account are resolved against the context's cached lookup maps, and a value with no
        /// match is left at the line's default. Amounts are divided by 100: UnitPrice for item
        /// lines, Amount for other lines. Without a tax type, the supplier's tax code is used if
        /// the card opts in, but HasPreFillTaxCode is not set.
        /// </summary>
        internal void SetLine(int index, IInTrayDocumentLineItem lineItem)
        {
            if (DataRecord == null)
            {
                return;
            }

            if (DataRecord.Lines == null)
            {
                return;
            }

            // Description presence uses IsNullOrEmpty and tax type presence uses
            // IsNullOrWhiteSpace, so an all-space description is copied while an all-space tax
            // type counts as absent.
            var hasDescription = !string.IsNullOrEmpty(lineItem.Description);
            var hasTaxCode = !string.IsNullOrWhiteSpace(lineItem.TaxType);
            var insertionLine = GetNewLine(GetCurrentLayoutType());

            DataRecord.Lines.PerformInsertItem(index, insertionLine);

            if (GetCurrentLayoutType() == LayoutType.Items)
            {
                var itemLine = insertionLine as UIPurchaseEventItemLine;

                if (itemLine == null)
                {
                    return;
                }

                itemLine.UnitCount = lineItem.Quantity;

                // The supplier item must match both the OCR item number and the selected card's
                // id. The first such entry's ItemId then selects the company item from the
                // IItemLookup map.
                var item = Context.GetCachedItemMap<IPurchasedItemLookup>()?.Values.FirstOrDefault(a => a.SupplierItemNumber == lineItem.ItemNumber && a.SupplierId == SelectedCard.Id);
                if (item != null)
                {
                    var lookUp = new UIItemLookup(Context.GetCachedItemMap<IItemLookup>().Values.FirstOrDefault(a => a.Id == item.ItemId));
                    lookUp.SetContext(Context);
                    itemLine.Item = lookUp;
                }

                if (hasDescription)
                {
                    itemLine.Description = lineItem.Description;
                    itemLine.HasPreFillDescription = true;
                }

                // For example, a UnitPrice of 2500 gives a unit amount of 25.00.
                itemLine.UnitAmount = lineItem.UnitPrice / 100;
                itemLine.HasPreFillAmount = true;
                itemLine.IsPrefillFromAPI = this.InTrayDocument.OcrData.IsFromAPI;
                itemLine.IsInTrayDataFillLine = true;

                // A job matches when either its identifier or its name equals the OCR job text;
                // the first match in the map wins.
                var job = Context.GetCachedItemMap<IJobLookup>()
                    ?.Values.FirstOrDefault(a => a.Identifier == lineItem.Job || a.Name == lineItem.Job);
                if (job != null)
                {
                    var lookUp = new UIJobLookup(job);
                    lookUp.SetContext(Context);
                    itemLine.Job = lookUp;
                }

                if (hasTaxCode)
                {
                    // The tax code must match the OCR tax type exactly; an unknown code leaves the
                    // line's default tax code and the indicator unset.
                    var taxCode = Context.GetCachedItemMap<ITaxCode>()
                        ?.Values.FirstOrDefault(a => a.Code == lineItem.TaxType);
                    if (taxCode != null)
                    {
                        itemLine.TaxCode = new UITaxCode(taxCode);
                        itemLine.HasPreFillTaxCode = true;
                    }
                }
                else if (this.SelectedCard != null && this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
                {
                    itemLine.TaxCode = this.SelectedCard.BuyingDetails.TaxCode;
                }
            }
            else
            {
                var financialLine = insertionLine as UIPurchaseEventLine;

                if (financialLine == null)
                {
                    return;
                }

                // For example, an Amount of 4999 gives a prefill amount of 49.99.
                financialLine.SetPrefillAmount(lineItem.Amount / 100);
                financialLine.IsPrefillFromAPI = this.InTrayDocument.OcrData.IsFromAPI;
                financialLine.IsInTrayDataFillLine = true;

                if (hasDescription)
                {
                    financialLine.Description = lineItem.Description;
                }

                // Account codes are compared as given when the company uses alpha identifiers.
                // Otherwise they go through AccountUtility.GetFormattedAccountNumber first, so a
                // numeric OCR code matches the stored format. With no code at all, the supplier's
                // expense account is used if it has one.
                if (!string.IsNullOrEmpty(lineItem.AccountCode))
                {
                    var accountLookupMap = Context.GetCachedItemMap<IAccount>();
                    if (accountLookupMap != null)
                    {
                        var identifier = lineItem.AccountCode;
                        var accountIdentifier = Context.HuxleyCompanyPreferences.UseAlphaAccountIdentifier
                            ? identifier
                            : AccountUtility.GetFormattedAccountNumber(identifier);

                        var account = accountLookupMap.Values.FirstOrDefault(a => a.Identifier == accountIdentifier);
                        if (account != null)
                        {
                            var lookUp = new UIAccount(account);
                            lookUp.SetContext(Context);
                            financialLine.Account = lookUp;
                        }
                    }
                }
                else if (this.SelectedCard != null && this.SelectedCard.BuyingDetails.ExpenseAccountId.HasValue)
                {
                    financialLine.Account = this.SelectedCard.BuyingDetails.ExpenseAccount;
                }

                var job = Context.GetCachedItemMap<IJobLookup>()
                    ?.Values.FirstOrDefault(a => a.Identifier == lineItem.Job || a.Name == lineItem.Job);
                if (job != null)
                {
                    var lookUp = new UIJobLookup(job);
                    lookUp.SetContext(Context);
                    financialLine.Job = lookUp;
                }

                if (hasTaxCode)
                {
                    var taxCode = Context.GetCachedItemMap<ITaxCode>()
                        ?.Values.FirstOrDefault(a => a.Code == lineItem.TaxType);
                    if (taxCode != null)
                    {
                        financialLine.TaxCode = new UITaxCode(taxCode);
                        financialLine.HasPreFillTaxCode = true;
                    }
                }
                else if (this.SelectedCard != null && this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
                {
                    financialLine.TaxCode = this.SelectedCard.BuyingDetails.TaxCode;
                }
            }

            // Set for every added line, although IsTaxInclusive itself is set by the caller
            // beforehand.
            PreFillFieldIndicatorState.HasPreFilledTaxInclusive = true;
        }

        public override LayoutType GetCurrentLayoutType()
        {
            // Once a record exists its own layout is used, and the base default is used before
            // that.
            return DataRecord != null ? DataRecord.EnterPurchasesLayoutType : base.GetCurrentLayoutType();
        }

        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            return DataRecord != null ? DataRecord.BusinessObject.Properties : base.GetCurrentProperties();
        }

        /// <summary>
        /// Gets whether the previous transactions that were entered could be edited or not.
        /// </summary>
        public override bool TransactionsCantBeChanged
        {
            get
            {
                // Template editing is always changeable. Otherwise a company preference that
                // forbids changes wins, and with a record loaded the container's
                // IsFinanciallyEditable decides.
                if (IsInEditTemplateMode)
                {
                    return false;
                }

                if (CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions)
                {
                    return true;
                }

                return DataRecord != null ? !Container.IsFinanciallyEditable : base.TransactionsCantBeChanged;
            }
        }

        /// <summary>
        /// Reads the layout stored for the session, defaulting to the company's default purchase
        /// layout converted to LayoutType. A value not defined in LayoutType falls back to Simple;
        /// for example, a stored 99 becomes Simple.
        /// </summary>
        private LayoutType GetSessionLayout()
        {
            var layout = SessionStore.Get(StoreKeys.DefaultPurchaseLayout, ((PurchaseLayoutType)CompanySettings.DefaultPurchaseLayout).ToLayoutType());
            layout = Enum.IsDefined(typeof(LayoutType), layout) ? layout : LayoutType.Simple;
            return layout;
        }

        /// <summary>
        /// Builds the container's reset parameters. Recurring mode takes precedence over the action
        /// and loads from the schedule's ActionId. Quote and order conversions read the source id
        /// from parameter slot 1 and the source object from slot 4. Any other action loads a
        /// default bill with ReferenceId 0. Every branch passes the given card id and the session
        /// layout.
        /// </summary>
        public IPurchaseEventResetParameters GetResetParameters(int? cardId, PurchaseRegisterLoadAction action)
        {
            IPurchaseEventResetParameters purchaseEventResetParameters = new PurchaseEventResetParameters();

            if (LoadRecurringOnGetNewItem)
            {
                purchaseEventResetParameters.CardId = cardId;
                purchaseEventResetParameters.PurchaseBillLoadAction = PurchaseBillLoadAction.LoadFromSchedule;
                // RecurringSource is set here, because this class sets LoadRecurringOnGetNewItem
                // to true only together with it in OnAfterInitializedController.
                purchaseEventResetParameters.ReferenceId = RecurringSource.ActionId;
                purchaseEventResetParameters.ReferenceObject = null;
                purchaseEventResetParameters.SessionLayout = GetSessionLayout();
            }
            else
            {
                switch (action)
                {
                    case PurchaseRegisterLoadAction.ChangeQuoteToBill:
                        purchaseEventResetParameters.CardId = cardId;
                        purchaseEventResetParameters.PurchaseBillLoadAction = PurchaseBillLoadAction.LoadFromQuote;
                        purchaseEventResetParameters.ReferenceId = EntInfo.GetParameter<int>(1);
                        purchaseEventResetParameters.ReferenceObject = EntInfo.GetBusinessObject<IPurchaseQuote>(4);
                        purchaseEventResetParameters.SessionLayout = GetSessionLayout();
                        break;

                    case PurchaseRegisterLoadAction.ChangeOrderToBill:
                        purchaseEventResetParameters.CardId = cardId;
                        purchaseEventResetParameters.PurchaseBillLoadAction = PurchaseBillLoadAction.LoadFromOrder;
                        purchaseEventResetParameters.ReferenceId = EntInfo.GetParameter<int>(1);
                        purchaseEventResetParameters.ReferenceObject = EntInfo.GetBusinessObject<IPurchaseOrder>(4);
                        purchaseEventResetParameters.SessionLayout = GetSessionLayout();
                        break;

                    default:
                        purchaseEventResetParameters.CardId = cardId;
                        purchaseEventResetParameters.PurchaseBillLoadAction = PurchaseBillLoadAction.LoadDefault;
                        purchaseEventResetParameters.ReferenceId = 0;
                        purchaseEventResetParameters.ReferenceObject = null;
                        purchaseEventResetParameters.SessionLayout = GetSessionLayout();
                        break;
                }
            }

            return purchaseEventResetParameters;
        }

        /// <summary>
        /// Returns NoAction once a conversion has happened, or when parameter slot 0 is not an
        /// EnterPurchasesFormType; otherwise slot 3 holds the load action.
        /// </summary>
        private PurchaseRegisterLoadAction EntityInfo_GetPurchaseRegisterLoadAction()
        {
            if (_alreadyConverted)
            {
                return PurchaseRegisterLoadAction.NoAction;
            }

            if (EntInfo.GetParameterType(0) != typeof(EnterPurchasesFormType))
                return PurchaseRegisterLoadAction.NoAction;

            return EntInfo.GetParameter<PurchaseRegisterLoadAction>(3);
        }

        /// <summary>
        /// The card id comes from slot 0, and only when slot 1 is a PurchasesLoadActionParameter;
        /// OnAfterDataRecordCreated later sets slot 0 to null after applying the card.
        /// </summary>
        protected int? EntityInfo_GetCardId()
        {
            if (EntInfo.GetParameterType(1) != typeof(PurchasesLoadActionParameter))
                return null;
            return EntInfo.GetParameter<int>(0);
        }

        /// <summary>
        /// Resets the context container, builds reset parameters from the entry parameters and asks
        /// the context for a new bill container; a missing container or event throws
        /// RecordDoesNotExist. For conversions it stores the source quote or order and sets the
        /// conversion flags before OnAfterDataRecordCreated reads them. Quote conversions are also
        /// dated with the client's current date.
        /// </summary>
        public override IPurchaseEvent GetNewItem()
        {
            Context.ResetContainer();

            var cardId = EntityInfo_GetCardId();
            var action = EntityInfo_GetPurchaseRegisterLoadAction();

            var purchaseEventResetParameters = GetResetParameters(cardId, action);

            var container = Context.GetCompositeObjectNewPurchaseBillContainer(purchaseEventResetParameters);
            if (container?.PurchaseEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.RecordDoesNotExist);
            }

            // In recurring mode the conversion fields are left untouched, so _isConverted keeps
            // its earlier value.
            if (!LoadRecurringOnGetNewItem)
            {
                switch (action)
                {
                    case PurchaseRegisterLoadAction.ChangeQuoteToBill:
                        _convertedQuote = container.ConvertedFromQuote;
                        _alreadyConverted = true;
                        _isConverted = true;
                        _isConvertedFromQuote = true;
                        container.PurchaseEvent.DateOccurred = DateUtility.NowForClient();
                        break;

                    case PurchaseRegisterLoadAction.ChangeOrderToBill:
                        _convertedOrder = container.ConvertedFromOrder;
                        _alreadyConverted = true;
                        _isConverted = true;
                        _isConvertedFromQuote = false;
                        break;

                    default:
                        _isConverted = false;
                        break;
                }
            }

            // The container decides whether the schedule's template is updated; the value is sent
            // back on save and then set to false.
            _updateTemplateOnSave = container.UpdateTemplateOnSave;

            return container.PurchaseEvent;
        }

        /// <summary>
        /// Applies defaults to a new record: the next event id for the layout, last-used date and
        /// tax mode unless converted, and a card from the entry parameters. It also sets the
        /// selected supplier and its currency, the default expense account, payments and exchange
        /// rates from a conversion, payment account flags, a freight line when required, and print
        /// delivery for plain bills. For order conversions it finally copies ordered and received
        /// counts onto matching item lines.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIPurchaseEventPayment dataRecord)
        {
            IPurchaseBillContainer container = (IPurchaseBillContainer)Context.GetContainerObject();

            // The Misc layout draws its event id from a separate sequence.
            _lastEventIdRead = GetCurrentLayoutType() == LayoutType.Misc ? container.NextMiscEventId : container.NextEventId;

            // Converted records keep the date the container gave them, and so do records built
            // when the context's IsATest flag is set.
            if (!_isConverted && !Context.IsATest)
            {
                dataRecord.DateOccurred = LastUsedDateOccurred;
            }

            if (!IsInRecurringMode && !_isConverted)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
            }

            // Exactly two parameters, an int followed by a PurchasesLoadActionParameter, means the
            // bill was opened for a card. Slot 0 is nulled afterwards so this test fails on later
            // records and the card is applied once.
            if (EntInfo.Parameters != null && EntInfo.Parameters.Length == 2 && EntInfo.Parameters[0] is int && EntInfo.Parameters[1] is PurchasesLoadActionParameter)
            {
                _purchasesLoadAction = (PurchasesLoadActionParameter)EntInfo.Parameters[1];
                dataRecord.Card = this.ConstructUIModel<ICardLookup, UICardLookup>(container.CreateFromCard);
                SetupUIModel(dataRecord.Card);
                EntInfo.Parameters[0] = null;
            }

            if (container.SelectedSupplier != null)
            {
                var card = this.ConstructUIModel<ISupplier, UISupplier>(container.SelectedSupplier);
                this.SetupUIModel(card);
                this._selectedCard = card;

                if (container.SupplierAssingedCurrency != null)
                {
                    // The supplier's assigned currency is injected only when the container
                    // supplied one.
                    _selectedCard.AssignedCurrency.InjectUICurrency(this.ConstructUIModel<ICurrency, UICurrency>(container.SupplierAssingedCurrency));
                }
            }

            if (dataRecord.Account == null)
            {
                dataRecord.Account = this.GetDefaultAccount();
            }

            dataRecord.ConvertedFromOrder = _convertedOrder;
            dataRecord.ConvertedFromQuote = _convertedQuote;

            // A foreign order with a foreign paid-to-date carries it into PaidTodayForeign. A
            // foreign order with none takes the currency's current ExchangeRate. A local order
            // with a non-zero paid-to-date carries it into PaidToday.
            if (_convertedOrder != null)
            {
                if (_convertedOrder.ForeignCurrencyId.HasValue)
                {
                    if (_convertedOrder.PaidToDateForeign != 0)
                    {
                        dataRecord.PaidTodayForeign = _convertedOrder.PaidToDateForeign;
                    }
                    else
                    {
                        ICurrencyLookup currencyLookup;
                        if (Context.TryGetLookupObject(_convertedOrder.ForeignCurrencyId.Value, out currencyLookup))
                        {
                            dataRecord.CurrencyExchangeRate = currencyLookup.ExchangeRate;
                        }
                    }
                }
                else if (_convertedOrder.PaidToDate.Value != 0)
                {
                    dataRecord.PaidToday = _convertedOrder.PaidToDate.Value;
                }
            }

            // Quote conversions take the currency's ManualExchangeRate, whereas order conversions
            // above use ExchangeRate.
            if (_convertedQuote?.ForeignCurrencyId != null)
            {
                ICurrencyLookup currencyLookup;
                if (Context.TryGetLookupObject(_convertedQuote.ForeignCurrencyId.Value, out currencyLookup))
                {
                    dataRecord.CurrencyExchangeRate = currencyLookup.ManualExchangeRate;
                }
            }

            if (_bankAccountId == 0)
            {
                _bankAccountId = this.GetDefaultBankAccountId();
                _electronicPaymentsAccountId = this.GetDefaultElectronicAccountId();
                _isBank = true;
                _isElectronicPayment = false;
            }

            dataRecord.IsBankAccount = _isBank;
            dataRecord.IsElectronicPayment = _isElectronicPayment;

            // The supplier's freight tax code is defaulted only for recurring or converted
            // records, and only if the record has none yet.
            if (this.IsFreightLineRequired())
            {
                var freightLine = ObjectService.GetNewFreightLine();
                dataRecord.MakeFreightLine(freightLine);

                if (this.IsInRecurringMode || this._alreadyConverted)
                {
                    CheckAndDefaultFreightTaxCode(SelectedCard, dataRecord);
                }
            }

            // Plain new bills default to print delivery, while recurring and converted records
            // keep the delivery status they were loaded with.
            if (!IsInRecurringMode && dataRecord.ConvertedFromOrder == null &&
                dataRecord.ConvertedFromQuote == null)
            {
                dataRecord.DeliveryStatus = UIDocumentAction.ToPrint;
            }

            // The remaining steps apply only to bills converted from an order whose container has
            // a receive-item event with lines.
            if (_convertedOrder == null)
            {
                return;
            }

            var receiveItemEvent = container.ReceiveItemEvent;
            if (receiveItemEvent == null || !receiveItemEvent.Lines.Any())
            {
                return;
            }

            ConvertedOrderHasReceiveItems = true;
            foreach (var riLine in receiveItemEvent.Lines)
            {
                var matchOrderLine =
                    _convertedOrder.Lines.OfType<IPurchaseOrderItemLine>().FirstOrDefault(l => l.Id == riLine.PurchaseOrderItemLineId);

                if (matchOrderLine == null)
                {
                    continue;
                }

                var matchOrderLineUI = dataRecord.Lines.OfType<UIPurchaseEventItemLine>()
                    .FirstOrDefault(l => l.LineNumber == matchOrderLine.LineNumber);

                if (matchOrderLineUI == null)
                {
                    continue;
                }

                matchOrderLineUI.SetupItemsCountAndReceivedFromPurchases(matchOrderLine.UnitCount, riLine.UnitCount);
            }
        }
        
        /// <summary>
        /// Returns 0 when account lookups are unavailable, the setting has no account, or the
        /// account is a header or not a Checking or CreditCard subtype. First throws
        /// InvalidOperationException when no BankPayAccount setting exists, so that setting must be
        /// present.
        /// </summary>
        private int GetDefaultBankAccountId()
        {
            IEnumerable<IAccountLookup> accountLookups;

            if (!Context.TryGetLookupData(out accountLookups))
                return 0;

            IUIDefaultAccount defaultBankPayingAccount =
                this.Context.DefaultAccounts.First(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.BankPayAccount);

            if (defaultBankPayingAccount == null || !defaultBankPayingAccount.AccountId.HasValue)
                return 0;

            var defaultBankPayingAccountLookup =
                accountLookups.FirstOrDefault(
                    a =>
                    a.IsHeader == false && a.Id == defaultBankPayingAccount.AccountId.Value &&
                    (a.SubType == SubAccountType.Checking || a.SubType == SubAccountType.CreditCard));

            if (defaultBankPayingAccountLookup == null)
                return 0;

            return defaultBankPayingAccountLookup.Id;
        }

        /// <summary>
        /// Returns 0 when no ElectronicPayment setting exists or it names no account.
        /// </summary>
        private int GetDefaultElectronicAccountId()
        {
            var electronicPaymentsAccount = this.Context.DefaultAccounts.FirstOrDefault(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.ElectronicPayment);
            return electronicPaymentsAccount?.AccountId ?? 0;
        }

        /// <summary>
        /// Uses the PurchasesDefaultExpense setting and returns null when the setting is missing or
        /// empty, which leaves the record's account unset.
        /// </summary>
        private UIAccount GetDefaultAccount()
        {
            var electronicPaymentsAccount = this.Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.PurchasesDefaultExpense);
            if (electronicPaymentsAccount == null || !electronicPaymentsAccount.AccountId.HasValue)
                return null;
            return this.GetAccountByID(electronicPaymentsAccount.AccountId);
        }

        /// <summary>
        /// On Reversal populates important data from the original record.
        /// </summary>
        /// <param name="originalDataRecord">The original data record.</param>
        public override void OnAfterReversal(IUIObject originalDataRecord)
        {
            // The original record must be a UIPurchaseEventPayment, or the cast throws.
            UIPurchaseEventPayment record = (UIPurchaseEventPayment)originalDataRecord;

            DataRecord.IsTaxInclusive = record.IsTaxInclusive;
            // Clearing the id lets the reversal take a new one, and _lastEventIdRead is re-read
            // from the sequence of the original's layout so the shown id matches that layout.
            DataRecord.EventId = null;
            this._lastEventIdRead = record.EnterPurchasesLayoutType == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;

            DataRecord.EnterPurchasesLayoutType = record.EnterPurchasesLayoutType;
            // The memo is built from the language resource with the original event id and card
            // name as format arguments.
            DataRecord.DefaultMemo = string.Format(Languages.EnterPurchases_ReversalMemoText, record.EventId, record.Card.CardName);
        }

        /// <summary>
        /// Sets the Default Values for the Card.
        /// </summary>
        public override void SetDefaultValuesForCard()
        {
            if (DataRecord.Card == null)
            {
                return;
            }

            // Supplier defaults: the tax code only when the supplier opts in, a memo of "Purchase;
            // " followed by the card name, and the supplier's purchase comment or else the
            // last-used comment. SelectedCard must be set whenever a card is.
            DataRecord.SupplierTaxCode = SelectedCard.BuyingDetails.UseSupplierTaxCode ? SelectedCard.BuyingDetails.TaxCode : null;
            DataRecord.DefaultMemo = "Purchase; " + DataRecord.Card.CardName;

            if (this.IsFreightLineRequired())
            {
                // The freight tax code is copied only when the layout needs a freight line.
                DataRecord.FreightTaxCode = SelectedCard.BuyingDetails.FreightTaxCode;
            }

            DataRecord.Comment = SelectedCard.BuyingDetails.PurchaseComment != null ? SelectedCard.BuyingDetails.PurchaseComment.Description : LastUsedComment;
            DataRecord.DeliveryStatus = SelectedCard.BuyingDetails.PurchaseDelivery;
            DataRecord.ShippingMethod = SelectedCard.BuyingDetails.ShippingMethod;
            DataRecord.CreditTerms.PaymentType = SelectedCard.BuyingDetails.CreditTerms.PaymentType;
            DataRecord.CreditTerms.NumberOfDaysForBalanceDue = SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue;
            DataRecord.CreditTerms.NumberOfDaysForDiscount = SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForDiscount;
            DataRecord.CreditTerms.ChargeForLatePayment = SelectedCard.BuyingDetails.CreditTerms.ChargeForLatePayment;
            DataRecord.CreditTerms.DiscountForEarlyPayment = SelectedCard.BuyingDetails.CreditTerms.DiscountForEarlyPayment;
            DataRecord.CreditTerms = SelectedCard.BuyingDetails.CreditTerms;
            DataRecord.SetCardForAddress(DataRecord.Card, true);
        }

        /// <summary>
        /// Copy all data inside evt to template.
        /// </summary>
        /// <param name="evt">
        /// The event.
        /// </param>
        /// <param name="template">
        /// The template.
        /// </param>
        public override void CopyEventToTemplate(IPurchaseEvent evt, IPurchaseEventTemplate template)
        {
            // All three template conversions delegate directly to TemplateService without extra
            // logic.
            TemplateService.CopyEventToTemplate(evt, template);
        }

        /// <summary>
        /// The create event from template.
        /// </summary>
        /// <param name="template">
        /// The template.
        /// </param>
        /// <returns>
        /// The <see cref="IPurchaseEvent"/>.
        /// </returns>
        public override IPurchaseEvent CreateEventFromTemplate(IPurchaseEventTemplate template)
        {
            return TemplateService.CreateEventFromTemplate(template);
        }

        /// <summary>
        /// The create template from event.
        /// </summary>
        /// <param name="evt">
        /// The evt.
        /// </param>
        /// <returns>
        /// The <see cref="IPurchaseEventTemplate"/>.
        /// </returns>
        public override IPurchaseEventTemplate CreateTemplateFromEvent(IPurchaseEvent evt)
        {
            return TemplateService.CreateTemplateFromEvent(evt);
        }

        /// <summary>
        /// The get data object.
        /// </summary>
        /// <returns>
        /// The <see cref="IPurchaseEvent"/>.
        /// </returns>
        public override IPurchaseEvent GetDataObject()
        {
            IPurchaseBillContainer container;

            // Template edits load with id 0 and the reversal flag off, identifying the schedule by
            // EditTemplateSource.ActionId.
            if (IsInEditTemplateMode)
            {
                container = Context.GetPurchaseBillContainerById(0, false, true, EditTemplateSource.ActionId);
            }
            else
            {
                try
                {
                    if (InReversalMode)
                    {
                        ReverseTransactionProgress.ShowReverseTransactionPleaseWait();
                        // Application.DoEvents processes pending window messages so the wait
                        // indicator paints before the synchronous load blocks the UI thread.
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // Unboxing with (int) needs EntInfo.Id to hold a boxed int, or it throws
                    // InvalidCastException; the reversal flag asks the container for a reversal
                    // copy.
                    container = Context.GetPurchaseBillContainerById((int)EntInfo.Id, InReversalMode, false);
                }
                finally
                {
                    // Runs in finally, so the wait indicator is hidden even when the load throws.
                    if (InReversalMode)
                    {
                        ReverseTransactionProgress.HideReverseTransactionPleaseWait();
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }

            // While documents are being unlinked, a missing event does not raise
            // RecordDoesNotExist.
            if (container?.PurchaseEvent == null && !IsUnlinkingDocuments)
            {
                throw new HuxleyUIException(UIExceptionCode.RecordDoesNotExist);
            }

            return container.PurchaseEvent;
        }

        private static void CheckAndDefaultFreightTaxCode(UISupplier card, UIPurchaseEventPayment dataRecord)
        {
            // Fills only an empty freight tax code, so an existing code is kept.
            if (dataRecord.FreightTaxCode == null && card != null && card.BuyingDetails != null)
            {
                dataRecord.FreightTaxCode = card.BuyingDetails.FreightTaxCode;
            }
        }

        /// <summary>
        /// Load a Purchase instance from template.
        /// </summary>
        public override void LoadTemplateAsNewPurchase()
        {
            base.LoadTemplateAsNewPurchase();

            // A template may carry no date; DateTime.MinValue or earlier is replaced with the
            // client's current date.
            if (DataRecord.DateOccurred <= DateTime.MinValue)
            {
                DataRecord.DateOccurred = DateUtility.NowForClient();
            }
        }

        /// <summary>
        /// The on after data record loaded.
        /// </summary>
        /// <param name="dataRecord">
        /// The data record.
        /// </param>
        protected override void OnAfterDataRecordLoaded(UIPurchaseEventPayment dataRecord)
        {
            IPurchaseBillContainer container = (IPurchaseBillContainer)Context.GetContainerObject();

            // Loaded records show their own event id, and template edits show an empty string,
            // which EventIdRead keeps because it only fills null.
            _lastEventIdRead = IsInEditTemplateMode ? "" : container.PurchaseEvent.EventId;

            if (container.SelectedSupplier != null)
            {
                var card = this.ConstructUIModel<ISupplier, UISupplier>(container.SelectedSupplier);
                this.SetupUIModel(card);
                this._selectedCard = card;

                if (container.SupplierAssingedCurrency != null)
                {
                    _selectedCard.AssignedCurrency.InjectUICurrency(this.ConstructUIModel<ICurrency, UICurrency>(container.SupplierAssingedCurrency));
                }
            }

            if (this.IsFreightLineRequired())
            {
                CheckAndDefaultFreightTaxCode(this.SelectedCard, dataRecord);
            }

            // The supplier tax code is recomputed from the card on every load rather than taken
            // from the saved record.
            if (this.SelectedCard != null && this.SelectedCard.BuyingDetails.UseSupplierTaxCode)
            {
                DataRecord.SupplierTaxCode = this.SelectedCard.BuyingDetails.TaxCode;
            }
            else
            {
                DataRecord.SupplierTaxCode = null;
            }

            // Captures the balance due as loaded, before any edits.
            OriginalBalanceDue = dataRecord.BalanceDue;

            DataRecord.IsInEditTemplateMode = this.IsInEditTemplateMode;

            SetSavedInfo(dataRecord.BusinessObject);

            if (dataRecord.Account == null)
            {
                dataRecord.Account = this.GetDefaultAccount();
            }

            // Runs last, after the record's account and supplier have been set.
            ResetDefaultAccountsInLines();
        }

        protected override int GetLineCount()
        {
            // Reports 0 until a record is loaded, so callers need not check DataRecord first.
            return IsDataRecordLoaded
                       ? DataRecord.Lines.Count
                       : 0;
        }

        public override void ResetItemLineLocation(int deletedRecordId)
        {
            if (DataRecord.Lines.Count > 0)
            {
                // Only item lines take part; other line types are left alone.
                DataRecord.Lines.OfType<UIPurchaseEventItemLine>().ForEach(l => l.ResetItemLineLocation(deletedRecordId));
            }
        }

        /// <summary>
        /// The on set layout.
        /// </summary>
        /// <param name="layoutType">The layout type.</param>
        /// <param name="copyLines">if set to <c>true</c> [copy lines].</param>
        public override void SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            // When the layout changes it removes every line, switches the layout, and rebuilds
            // lines only when copyLines is true and neither the old nor the new layout is Items,
            // so moving to or from Items drops them. In Add mode, crossing the Misc boundary
            // re-reads the next event id. The freight line is made or removed to suit the new
            // layout.
            if (this.DataRecord == null)
            {
                return;
            }

            if (this.DataRecord.EnterPurchasesLayoutType != layoutType)
            {
                // Crossing between Misc and any other layout, in either direction, changes which
                // event id sequence applies.
                if ((this.DataRecord.EnterPurchasesLayoutType == LayoutType.Misc && layoutType != LayoutType.Misc) ||
                (this.DataRecord.EnterPurchasesLayoutType != LayoutType.Misc && layoutType == LayoutType.Misc))
                {
                    this._overrideRegenNextEventId = true;
                }

                var records = new List<IUIEnterPurchasesLineBase>();
                var recordCount = DataRecord.Lines.Count;
                // Lines are taken from the front one at a time, so records keeps their original
                // order; for example, lines A, B, C are collected as A, B, C and the list ends
                // empty.
                for (var i = 0; i < recordCount; i++)
                {
                    records.Add(DataRecord.Lines.FirstOrDefault());
                    DataRecord.Lines.RemoveAt(0);
                }

                var previousLayoutType = DataRecord.EnterPurchasesLayoutType;
                DataRecord.EnterPurchasesLayoutType = layoutType;

                if (copyLines && previousLayoutType != LayoutType.Items && layoutType != LayoutType.Items)
                {
                    foreach (var record in records)
                    {
                        // AddNewLine appends a line of the same row type built for the new layout,
                        // and the clone copies values from the old line into it.
                        this.CloneEnterPurchaseDataRecordLineItem(
                            AddNewLine(record.LineType),
                            record);
                    }
                }

                if (EntInfo.Mode == EditMode.Add)
                {
                    // Edit mode keeps the record's existing event id even across a Misc switch.
                    if (this._overrideRegenNextEventId)
                    {
                        _lastEventIdRead = layoutType == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;
                    }
                }

                this._overrideRegenNextEventId = false;

                // The freight line is recreated with no source line for layouts that need one,
                // then its tax code is defaulted from the supplier if empty.
                if (this.IsFreightLineRequired())
                {
                    DataRecord.MakeFreightLine(null);
                    CheckAndDefaultFreightTaxCode(this.SelectedCard, this.DataRecord);
                }
                else
                {
                    DataRecord.RemoveFreightLine();
                }
            }
            else if (EntInfo.Mode == EditMode.Add && PurchaseTypeChanged)
            {
                _lastEventIdRead = layoutType == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;
                PurchaseTypeChanged = false;
            }
        }

        /// <summary>
        /// The get purchase amount.
        /// </summary>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public override decimal GetPurchaseAmount()
        {
            return DataRecord.Amount.Value;
        }

        /// <summary>
        /// The get purchase balance due.
        /// </summary>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public override decimal GetPurchaseBalanceDue()
        {
            return DataRecord.BalanceDue;
        }

        /// <summary>
        /// The get purchase tax total.
        /// </summary>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public override decimal GetPurchaseTaxTotal()
        {
            return DataRecord.TaxTotal;
        }

        /// <summary>
        /// The get validation results.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/>.
        /// </returns>
        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// The get new header line.
        /// </summary>
        /// <returns>
        /// The <see cref="UIPurchaseEventHeaderLine"/>.
        /// </returns>
        private UIPurchaseEventHeaderLine GetNewHeaderLine()
        {
            return (this.ConstructUIModel<IPurchaseEventHeaderLine, UIPurchaseEventHeaderLine>(this.ObjectService.GetNewHeaderLine()));
        }

        /// <summary>
        /// The get new subtotal line.
        /// </summary>
        /// <returns>
        /// The <see cref="UIPurchaseEventSubTotalLine"/>.
        /// </returns>
        private UIPurchaseEventSubTotalLine GetNewSubTotalLine()
        {
            var subtotalLine = this.ConstructUIModel<IPurchaseEventSubTotalLine, UIPurchaseEventSubTotalLine>(this.ObjectService.GetNewSubTotalLine());
            // New subtotal lines get "Subtotal" as their default description.
            subtotalLine.DefaultDescription = "Subtotal";
            return subtotalLine;
        }

        /// <summary>
        /// The get new line.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        /// The <see cref="UIPurchaseEventLineBase"/>.
        /// </returns>
        private UIPurchaseEventLineBase GetNewLine(LayoutType type)
        {
            // Misc, Service and Simple layouts build financial lines from three different object
            // service factories. Item lines get the context's default location before wrapping.
            // Any other layout throws ArgumentException. Every line gets the context set before it
            // is returned.
            UIPurchaseEventLineBase newLine = null;

            if (type == LayoutType.Misc)
            {
                newLine = this.ConstructUIModel<IPurchaseEventFinancialLine, UIPurchaseEventLine>((IPurchaseEventFinancialLine)this.ObjectService.GetNewMiscellaneousLine());
            }
            else if (type == LayoutType.Service)
            {
                newLine = this.ConstructUIModel<IPurchaseEventFinancialLine, UIPurchaseEventLine>((IPurchaseEventFinancialLine)this.ObjectService.GetNewProfessionalLine());
            }
            else if (type == LayoutType.Simple)
            {
                newLine = this.ConstructUIModel<IPurchaseEventFinancialLine, UIPurchaseEventLine>((IPurchaseEventFinancialLine)this.ObjectService.GetNewLine());
            }
            else if (type == LayoutType.Items)
            {
                var itemLine = (IPurchaseEventItemLine)this.ObjectService.GetNewItemLine();
                itemLine.LocationId = this.Context.GetDefaultLocationId();
                newLine = this.ConstructUIModel<IPurchaseEventItemLine, UIPurchaseEventItemLine>(itemLine);
            }
            else
            {
                throw new ArgumentException("Invalid Purchase Layout type");
            }

            newLine.SetContext(this.Context);
            return newLine;
        }

        /// <summary>
        /// The add sub total line.
        /// </summary>
        /// <param name="currentRow">The current Row.</param>
        public override void AddSubTotalLine(object currentRow)
        {
            // Inserts the subtotal at the position of the first row whose BusinessObject matches
            // currentRow's, pushing that row down. When currentRow is not a line, the subtotal is
            // appended at the end.
            var line = this.GetNewSubTotalLine();
            var enterPurchaseBase = currentRow as UIPurchaseEventLineBase;
            if (enterPurchaseBase != null)
            {
                var rowToInsertAt = 0;
                for (var i = 0; i <= DataRecord.Lines.Count; i++)
                {
                    if (DataRecord.Lines[i].BusinessObject != enterPurchaseBase.BusinessObject)
                    {
                        continue;
                    }

                    rowToInsertAt = i;
                    break;
                }

                DataRecord.Lines.Insert(rowToInsertAt, line);
            }
            else
            {
                DataRecord.Lines.Add(line);
            }
        }

        /// <summary>
        /// The add header line.
        /// </summary>
        /// <param name="currentRow">The current Row.</param>
        public override void AddHeaderLine(object currentRow)
        {
            // Follows the same placement rule as AddSubTotalLine: above the matching row, or at
            // the end when currentRow is not a line.
            var line = this.GetNewHeaderLine();
            var enterPurchaseBase = currentRow as UIPurchaseEventLineBase;
            if (enterPurchaseBase != null)
            {
                var rowToInsertAt = 0;
                for (var i = 0; i <= DataRecord.Lines.Count; i++)
                {
                    if (DataRecord.Lines[i].BusinessObject != enterPurchaseBase.BusinessObject)
                    {
                        continue;
                    }

                    rowToInsertAt = i;
                    break;
                }

                DataRecord.Lines.Insert(rowToInsertAt, line);
            }
            else
            {
                DataRecord.Lines.Add(line);
            }
        }

        /// <summary>
        /// The add line.
        /// </summary>
        /// <param name="currentRow">The current Row.</param>
        public override void AddLine(object currentRow)
        {
            // The layout comes from the line collection's LayoutType, not the record's
            // EnterPurchasesLayoutType used by AddNewLine.
            var line = this.GetNewLine(this.DataRecord.Lines.LayoutType);
            var enterPurchaseBase = currentRow as UIPurchaseEventLineBase;
            if (enterPurchaseBase != null)
            {
                var rowToInsertAt = 0;
                for (var i = 0; i <= DataRecord.Lines.Count; i++)
                {
                    if (DataRecord.Lines[i].BusinessObject != enterPurchaseBase.BusinessObject)
                    {
                        continue;
                    }

                    rowToInsertAt = i;
                    break;
                }

                DataRecord.Lines.Insert(rowToInsertAt, line);
            }
            else
            {
                DataRecord.Lines.Add(line);
            }
        }

        /// <summary>
        /// The add new line.
        /// </summary>
        /// <param name="lineType">The line type.</param>
        /// <returns>The UI Line.</returns>
        public override IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType)
        {
            IUIEnterPurchasesLineBase newLine = null;

            // A line type outside the three cases leaves newLine null, so nothing is added and
            // null is returned.
            switch (lineType)
            {
                case EnterPurchasesLineTypes.HeaderRow:
                    newLine = this.GetNewHeaderLine();
                    break;
                case EnterPurchasesLineTypes.SubTotalRow:
                    newLine = this.GetNewSubTotalLine();
                    break;
                case EnterPurchasesLineTypes.RegularRow:
                    newLine = this.GetNewLine(DataRecord.EnterPurchasesLayoutType);
                    break;
            }

            if (newLine != null)
            {
                this.DataRecord.Lines.Add((UIPurchaseEventLineBase)newLine);
            }

            return newLine;
        }

        /// <summary>
        /// The get recap parameters.
        /// </summary>
        /// <param name="screenCaption">The screen caption.</param>
        /// <returns>
        /// The Parameters.
        /// </returns>
        public override object[] GetRecapParameters(string screenCaption)
        {
            // When something is paid today, the recap receives the record, the caption and a pay
            // bill event with no memo and no event id; otherwise the base parameters are used.
            if (DataRecord.PaidToday != decimal.Zero)
            {
                return new object[]
                           {
                               this.GetDataRecord(), 
                               screenCaption, 
                               this.CreatePayBillEvent(this.DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, string.Empty, false)
                           };
            }

            return base.GetRecapParameters(screenCaption);
        }

        /// <summary>
        /// The get confirm cheque parameters.
        /// </summary>
        /// <returns>
        /// Collection of parameters.
        /// </returns>
        public override object[] GetConfirmChequeParameters()
        {
            // Returns null for order conversions and for zero payment, meaning no cheque
            // confirmation.
            if (DataRecord.ConvertedFromOrder != null || DataRecord.PaidToday == decimal.Zero)
            {
                return null;
            }

            // The default memo is the card name, " for ", and the event id, using EventIdRead
            // while the record is unsaved; for example, "Card A for 00012". A supplier memo
            // replaces it.
            var memo = this.DataRecord.Card.CardName + " for " + (string.IsNullOrEmpty(this.DataRecord.BusinessObject.EventId) ? this.EventIdRead : this.DataRecord.BusinessObject.EventId);
            if (!string.IsNullOrEmpty(this.SelectedCard.BuyingDetails.Memo))
            {
                memo = this.SelectedCard.BuyingDetails.Memo;
            }

            return new object[]
                       {
                           this.DataRecord.Card, 
                           this.CreatePayBillEvent(this.DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, memo, true)
                       };
        }

        /// <summary>
        /// False until a record exists; then the container decides.
        /// </summary>
        public override bool HasBackOrderLink => DataRecord != null && Container.HasBackOrderLink;

        /// <summary>
        /// Acts only for the Bill form type with a bill container. It recomputes reset parameters
        /// as GetNewItem does; after a conversion, _alreadyConverted makes them the default ones.
        /// It then copies the record, mode flags, payment accounts, rounded paid amounts, supplier,
        /// item line snapshots and ActionId, and appends local validation results. SaveWithReset is
        /// on only when not reversing, not exiting on save and not closing on record.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (this.Context.FormType != EnterPurchasesFormType.Bill)
            {
                return;
            }

            var purchaseContainer = container as IPurchaseBillContainer;
            if (purchaseContainer == null)
            {
                return;
            }

            var cardId = this.EntityInfo_GetCardId();
            var action = this.EntityInfo_GetPurchaseRegisterLoadAction();

            var purchaseEventResetParameters = GetResetParameters(cardId, action);

            purchaseContainer.ResetParameters = purchaseEventResetParameters;
            purchaseContainer.PurchaseEvent = DataRecord.BusinessObject;
            purchaseContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            purchaseContainer.UpdateTemplateOnSave = _updateTemplateOnSave;
            purchaseContainer.ComplianceRegion = ComplianceRegion;
            purchaseContainer.BankAccountId = this._bankAccountId;
            purchaseContainer.ElectronicPaymentsAccountId = this._electronicPaymentsAccountId;
            purchaseContainer.IsBankAccount = DataRecord.IsBankAccount;
            purchaseContainer.IsReversal = DataRecord.IsReversal;
            purchaseContainer.IsTaxInclusive = DataRecord.IsTaxInclusive;
            // Rounds to 6 decimal places with midpoint away from zero; for example, 12.3456785
            // becomes 12.345679.
            purchaseContainer.PaidToday = decimal.Round(DataRecord.PaidToday, 6, MidpointRounding.AwayFromZero);
            if (DataRecord.BusinessObject.IsForeignPurchase)
            {
                // The foreign paid amount is sent only for foreign purchases and stays unset
                // otherwise.
                purchaseContainer.PaidTodayForeign = decimal.Round(DataRecord.PaidTodayForeign, 6, MidpointRounding.AwayFromZero);
            }
            purchaseContainer.SelectedSupplier = SelectedCard != null ? SelectedCard.BusinessObject : null;
            purchaseContainer.SpendMoneyAutoStatementText = Languages.SpendMoney_AutoStatementText;
            purchaseContainer.PurchaseEventItemLines = GeneratePurchaseEventItemLineContainers(DataRecord);
            purchaseContainer.ConvertedFromOrder = DataRecord.ConvertedFromOrder;
            purchaseContainer.ActionId = _actionId;

            this.UpdateSupplierAbn(purchaseContainer);

            IUIValidatableLocal dataRecordValidatableLocal = DataRecord as IUIValidatableLocal;

            if (dataRecordValidatableLocal != null)
            {
                results.AddRange(dataRecordValidatableLocal.ValidationResultsLocal());
            }

            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        internal void UpdateSupplierAbn(IPurchaseBillContainer container)
        {
            // The OCR Abn is passed to the container only when a supplier is selected, that
            // supplier has no Abn or tax id for the region, and OCR found one.
            if (container.SelectedSupplier != null && string.IsNullOrEmpty(this.GetSelectedAbn(container.SelectedSupplier)) && !string.IsNullOrEmpty(this.OcrAbn))
            {
                container.OcrAbn = this.FormatAbn(this.OcrAbn);
            }
        }

        /// <summary>
        /// Outside AU the value is returned unchanged. In AU, spaces are removed and an
        /// 11-character value is grouped as 2-3-3-3; for example, "12345678901" becomes "12 345 678
        /// 901". Inserting at the highest offset first keeps the lower offsets valid. Other lengths
        /// come back without spaces.
        /// </summary>
        internal string FormatAbn(string abn)
        {
            if (this.ComplianceRegion != ComplianceRegion.AU)
            {
                return abn;
            }

            abn = StringUtility.RemoveSpaces(abn);

            if (!string.IsNullOrEmpty(abn) && abn.Length == 11)
            {
                return abn.Insert(8, " ").Insert(5, " ").Insert(2, " ");
            }

            return abn;
        }

        /// <summary>
        /// Picks the supplier's Abn in the AU region and its tax id number elsewhere, matching the
        /// field PrefillSupplierFromOcrDataIfPossible compares against.
        /// </summary>
        private string GetSelectedAbn(ICard supplier)
        {
            if (this.ComplianceRegion != ComplianceRegion.AU)
            {
                return supplier.SupplierTaxIdNumber;
            }

            return supplier.SupplierAbn;
        }

        /// <summary>
        /// Makes one snapshot per item line with its pricing, tax and quantity fields; financial,
        /// header and subtotal lines are left out.
        /// </summary>
        private static List<PurchaseEventItemLineContainer> GeneratePurchaseEventItemLineContainers(UIPurchaseEventPayment purchaseEvent)
        {
            return
                purchaseEvent.Lines.OfType<UIPurchaseEventItemLine>()
                    .Select(item => new PurchaseEventItemLineContainer
                    {
                        IsTaxExclusive = item.IsTaxExclusive,
                        ItemLine = item.BusinessObject,
                        PercentDiscount = item.PercentDiscount,
                        TaxCode = item.TaxCode?.BusinessObject,
                        UnitAmount = item.UnitAmount,
                        UnitAmountForeign = item.UnitAmountForeign,
                        UnitBackOrder = item.UnitBackOrder,
                        UnitCount = item.UnitCount,
                        UnitReceivedFromPurchases = item.UnitReceivedFromPurchases
                    })
                    .ToList();
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            // The recorded event is published before the base post-save work runs.
            var enterPurchasesEvent =
                new EnterPurchasesRecordedPublishEvent(DataRecord.Id, DataRecord.Card.Id);
            Publish(enterPurchasesEvent);

            base.SaveChangesOnAfterSaveSuccess();

            // In-tray tracking values are captured only for records opened from an in-tray
            // document.
            if (WasLoadedFromInTray)
            {
                SetLastEnteredValuesFromInTray();
            }

            LastUsedTaxInclusive = DataRecord.IsTaxInclusive;

            if (SetLastUsedParameters)
            {
                LastUsedComment = DataRecord.Comment;
            }

            if (EntInfo.Mode == EditMode.Add)
            {
                if (SetLastUsedParameters)
                {
                    // Only the date part is kept, so a new record starts at midnight of the last
                    // used day.
                    LastUsedDateOccurred = DataRecord.DateOccurred.Date;
                }

                // Add mode prepares a fresh entry after saving, while edits keep the saved record
                // on screen.
                ResetPurchaseEntry();
            }

            _updateTemplateOnSave = false;
        }

        public SavedFromInTrayTrackableModel LastAceptedValuesFromInTray { get; private set; }

        /// <summary>
        /// Builds the tracking model from the saved record. The supplier identifier is the Abn
        /// without spaces in AU, and the tax id without spaces and hyphens elsewhere; it is null
        /// for non-supplier cards. Dates are written as yyyy-MM-dd. The tax-inclusive amount is
        /// Amount plus EffectiveTaxAmount; for example, 100.00 plus 10.00 gives 110.00.
        /// InTrayDocument is read without a null check, so it must be set.
        /// </summary>
        public void SetLastEnteredValuesFromInTray()
        {
            string supplierIdentifier = null;
            if (DataRecord.Card != null && DataRecord.Card.Type == CardType.Supplier)
            {
                if (this.ComplianceRegion == ComplianceRegion.AU)
                {
                    supplierIdentifier = DataRecord.Card.Abn?.Replace(" ", string.Empty);
                }
                else
                {
                    supplierIdentifier = DataRecord.Card.TaxIdNumber?.Replace(" ", string.Empty).Replace("-", string.Empty);
                }
            }

            LastAceptedValuesFromInTray = new SavedFromInTrayTrackableModel()
            {
                DocumentId = InTrayDocument.AttachmentId.Clone().ToString(),
                BusinessEventUid = DataRecord.BusinessObject.UID.ToString(),
                InTrayChannel = InTrayDocument.BusinessObject.Channel.Clone().ToString(),
                TxnType = SavedFromInTrayTrackableModel.TransactionType.BillTransaction,
                BusinessNumber = supplierIdentifier,
                SupplierInvoiceNumber = DataRecord.SupplierInvoiceIdentifier?.Clone().ToString(),
                InvoiceDate = DataRecord.DateOccurred.ToString("yyyy-MM-dd"),
                InvoiceDueDate = DataRecord.BusinessObject.DueDate.ToString("yyyy-MM-dd"),
                TaxExclusiveAmount = DataRecord.Amount.Value,
                TaxAmount = DataRecord.BusinessObject.EffectiveTaxAmount.Value,
                TaxInclusiveAmount = (DataRecord.Amount.Value + DataRecord.BusinessObject.EffectiveTaxAmount.Value)
            };
        }

        /// <summary>
        /// Changes the "Document Action"...
        /// </summary>
        /// <param name="documentAction">The document action.</param>
        /// <param name="purchaseId">The purchase Id.</param>
        public override void SetDocumentAction(DocumentAction documentAction, int purchaseId)
        {
            // Updates the document action of this one purchase through the object service's batch
            // call.
            this.ObjectService.UpdateDocumentAction(new[] { purchaseId }, documentAction);
        }

        public override FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.Bill;

        public override PurchasesLoadActionParameter PurchasesLoadAction => _purchasesLoadAction;

        /// <summary>
        /// Returns null for a zero amount. An order conversion becomes a transfer from the
        /// deposits-paid account with the next misc event id; foreign orders also book gain or loss
        /// and swap the amount for the local total paid towards the order. Other bills pay from the
        /// bank or electronic account. When seteventid is true, the event id is replaced with the
        /// next id for the chosen account.
        /// </summary>
        private IPayBillEvent CreatePayBillEvent(IBaseTransferEvent purchaseEvent, decimal amount, decimal amountForeign, string memo, bool seteventid)
        {
            if (amount == decimal.Zero)
            {
                return null;
            }

            var payBillEvent = this.PayBillEventService.GetNewItem();
            var payBillEventLine = this.PayBillEventService.GetNewEventLine();
            payBillEvent.DateOccurred = purchaseEvent.DateOccurred;

            if (DataRecord.ConvertedFromOrder != null)
            {
                payBillEvent.EventId = this.ObjectService.GetNextMiscEventId();
                // First throws InvalidOperationException when no DepositsPaidTransferAccount
                // setting exists.
                payBillEvent.AccountId = this.Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.DepositsPaidTransferAccount).AccountId;
                payBillEvent.Memo = "Transfer from deposits";

                if (purchaseEvent.ForeignCurrencyId.HasValue)
                {
                    payBillEventLine.GainLossAccountId = this.Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.ExchangeRateGainLoss).AccountId;

                    // For example, amount 105, total paid towards the order 100 and migrated gain
                    // or loss 2 give a gain or loss of 3. A foreign amount of 80 gives a rate of
                    // 0.8. The line amount becomes 100 minus discount lines of 5, which is 95. A
                    // zero total makes the division throw DivideByZeroException, and a null total
                    // gives null.
                    payBillEventLine.GainLossAmount = amount - Container.TotalPaymentTowardsOrderInLocal - Container.MigratedGainLoss;
                    payBillEvent.ForeignCurrencyId = purchaseEvent.ForeignCurrencyId;
                    payBillEvent.ForeignCurrencyCode = purchaseEvent.ForeignCurrencyCode;
                    payBillEvent.CurrencyExchangeRate = amountForeign / Container.TotalPaymentTowardsOrderInLocal;
                    amount = Container.TotalPaymentTowardsOrderInLocal.GetValueOrDefault() - Container.DiscountLinesTotal.GetValueOrDefault();
                }
            }
            else
            {
                payBillEvent.EventId = null;
                payBillEvent.AccountId = DataRecord.IsBankAccount ? this._bankAccountId : this._electronicPaymentsAccountId;
                payBillEvent.Memo = memo;
            }

            if (seteventid)
            {
                if (payBillEvent.AccountId.HasValue)
                {
                    payBillEvent.EventId = this.PayBillEventService.GetNextEventId(payBillEvent.AccountId.Value);
                }
            }

            payBillEvent.CardId = purchaseEvent.CardId;
            // The payment address is the card's address at index 1.
            var selectedCard = this.GetCardByID(purchaseEvent.CardId);
            payBillEvent.Address = selectedCard.GetCardFullAddressByIndex(1);

            payBillEventLine.PurchaseEventId = purchaseEvent.Id;
            payBillEventLine.Amount.Value = amount;
            payBillEventLine.AmountForeign = amountForeign;
            payBillEventLine.AccountId = purchaseEvent.AccountId;
            payBillEvent.Lines.Add(payBillEventLine);

            return payBillEvent;
        }

        /// <summary>
        /// Created from the context on first use and reused afterwards.
        /// </summary>
        private IPayBillEventService PayBillEventService => this._payBillEventService ?? (this._payBillEventService = this.Context.CreateService<IPayBillEventService>());

        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout)
                {
                    return false;
                }

                var dataRecord = this.DataRecord;
                if (dataRecord is null)
                {
                    return false;
                }

                // True when the record holds both item lines and financial lines. The first
                // computed answer is cached, so later line changes do not alter it for this
                // controller.
                return _isHybridLayout ??= dataRecord.GetLines().Any(x => x is UIPurchaseEventItemLine) && dataRecord.GetLines().Any(x => x is UIPurchaseEventLine);
            }
        }

        /// <summary>
        /// Fills from the container by the current layout only while the field is null, so the
        /// empty string set for template edits is kept.
        /// </summary>
        public override string EventIdRead => _lastEventIdRead ??= GetCurrentLayoutType() == LayoutType.Misc ? Container.NextMiscEventId : Container.NextEventId;

        public override bool IsTaxReportable
        {
            get
            {
                // The company preference must be on. After that, the container's selected supplier
                // decides, then the record's card entity if it is a supplier, and otherwise the
                // answer is false.
                if (!CompanyPreferences.TaxablePaymentsReporting.GetValueOrDefault())
                {
                    return false;
                }

                var purchaseSupplier = Container.SelectedSupplier;
                if (purchaseSupplier?.BuyingDetails != null)
                {
                    return purchaseSupplier.BuyingDetails.TaxablePaymentsReporting.GetValueOrDefault();
                }

                if (DataRecord.CardEntity == null)
                {
                    return false;
                }

                var supplier = DataRecord.CardEntity.BusinessObject as ISupplier;
                if (supplier?.BuyingDetails != null)
                {
                    return supplier.BuyingDetails.TaxablePaymentsReporting.GetValueOrDefault();
                }

                return false;
            }
        }

        public override bool ShouldShowTaxReportable => CompanyPreferences.TaxablePaymentsReporting.GetValueOrDefault();

        /// <summary>
        /// Enabled only for supplier cards and never while reversing.
        /// </summary>
        public override bool IsTaxReportableEnabled => DataRecord.Card != null && DataRecord.Card.Type == CardType.Supplier && !InReversalMode;

        /// <summary>
        /// Set to true in OnAfterDataRecordCreated when a converted order's receive-item event has
        /// lines.
        /// </summary>
        public bool ConvertedOrderHasReceiveItems { get; set; }

        /// <summary>
        /// Handles only notifications whose relationship value equals the current record's source
        /// UID; a record without a UID logs an error and ignores the notification. A removal drops
        /// the matching documents and promotes the first remaining one, or clears the preview. An
        /// addition either becomes the only linked document or is appended.
        /// </summary>
        public void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details)
        {
            var guid = DataRecord?.Source?.UID;
            if (guid == null)
            {
                Logger.Error("Cannot process InTray notification: Purchase record identifier is missing");
                return;
            }

            if (details?.Relationship is null || details.Relationship.Value != guid.ToString())
            {
                return;
            }

            if (LinkedDocumentContainer is null)
            {
                return;
            }

            switch (type)
            {
                case InTrayNotificationType.Removal:
                    // A document is removed when its DocumentId or its "inTrayId" relationship
                    // equals the notified uid.
                    LinkedDocumentContainer.LinkedDocuments = LinkedDocumentContainer.LinkedDocuments
                        .Where(d => !MatchesUid(d, details.DocumentUid))
                        .ToArray();

                    var doc = LinkedDocumentContainer.LinkedDocuments.FirstOrDefault();
                    LinkedDocumentContainer.LinkedDocument = GetLinkedDocument(doc);

                    // With no documents left, the preview is cleared and the thumbnail callback is
                    // told.
                    if (doc == null)
                    {
                        this.InTrayDocument = null;
                        FnNotify?.Invoke();
                        break;
                    }

                    // A spinner image is shown until the background thumbnail load replaces it.
                    this.InTrayDocument = new UIDocument(doc)
                    {
                        SourceImage = Resources.Spinner_WhiteBackground
                    };
                    this.LoadInTrayDocumentThumbnailInBackground(this.LinkedDocumentContainer);
                    break;
                case InTrayNotificationType.Addition:
                    // When nothing is currently linked, the new document replaces the list,
                    // becomes the preview with its own image, and the callback fires; otherwise it
                    // is only appended to the list.
                    if (details.Document is not null && LinkedDocumentContainer.LinkedDocument?.Document is null)
                    {
                        LinkedDocumentContainer.LinkedDocuments = new[] { details.Document };
                        LinkedDocumentContainer.LinkedDocument = GetLinkedDocument(details.Document);
                        this.InTrayDocument = new UIDocument(details.Document)
                        {
                            SourceImage = details.Document.SourceImage
                        };
                        FnNotify?.Invoke();
                    }
                    else if (details.Document is not null)
                    {
                        LinkedDocumentContainer.LinkedDocuments = LinkedDocumentContainer.LinkedDocuments.Concat(Enumerable.Repeat(details.Document, 1)).ToArray();
                    }
                    break;
            }
        }

        /// <summary>
        /// Matches either the document's own id or its "inTrayId" relationship, mirroring the two
        /// ways UnlinkAll and notifications identify in-tray documents.
        /// </summary>
        private static bool MatchesUid(IDocument document, string uid) =>
            document.DocumentId == uid ||
            document.Relationships.Any(r => r.Key == "inTrayId" && r.Value == uid);

        protected override ILinkedDocument GetLinkedDocument(IDocument document)
        {
            var ld = base.GetLinkedDocument(document);
            if (ld is null) return null;

            // Tags the linked document with the current event's UID, which is null when there is
            // no record or source.
            ld.BusinessEventUid = DataRecord?.Source?.UID.ToString();
            // A new lifecycle Guid is made when the source has none or there is no source.
            // LifecycleUid stores it on the source when one exists, so later calls reuse the same
            // Guid.
            ld.BusinessEventLifecycleUid = DataRecord?.Source?.LifecycleUID ?? LifecycleUid();

            return ld;
        }

        private Guid LifecycleUid()
        {
            var newGuid = Guid.NewGuid();
            var purchaseEvent = DataRecord?.Source;
            if (purchaseEvent is not null)
            {
                purchaseEvent.LifecycleUID = newGuid;
            }

            return newGuid;
        }

        public void SetThumbnailNotifier(Action fnNotify)
        {
            // Stored callback that ReceiveInTrayNotification invokes after the in-tray preview
            // document changes.
            FnNotify = fnNotify;
        }

        /// <summary>
        /// One logger is shared by all instances; it records OCR date parse failures and
        /// notifications that arrive without a record identifier.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    }
}
