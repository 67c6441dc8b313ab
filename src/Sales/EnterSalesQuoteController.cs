/*
 * Drives the screen for entering and editing a sale quote. It fetches a quote container through
 * Context and wraps the quote in a UISaleQuote record. It then prepares that record's lines, card,
 * freight and tax settings. It handles layout switches and line insertion, and fills the container
 * before a save. The order of calls is this: OnAfterInitializedController reads EntInfo.Parameters
 * to choose recurring or template-edit mode. GetDataObject or GetNewItem then fetches the
 * container, and OnAfterDataRecordCreated or OnAfterDataRecordLoaded sets up the record. For a
 * save, SetContainerWithObjectsToProcess runs before the save and OnProcessContainerSuccess after
 * it. Across these calls the class keeps a cached event id, a cached hybrid-layout flag and a
 * lazily created online payment helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Huxley.Core.Localise;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.Offline;
using VALNEVIK.Huxley.API.Entities.ReconcileAccounts;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.InboxDocument;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.RF.API.ReportParameters;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Templates;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Adapters;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.CreditTerms;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Sale-quote version of the generic enter-sales controller. It binds the quote service, event,
    /// UI list and record, and template types that the base class works through.
    /// </summary>
    public class EnterSalesQuoteController : EnterSalesControllerBase<IIntSaleQuoteService, ISaleQuote, UISaleQuoteList, UISaleQuote, ISaleQuoteTemplateService, ISaleQuoteTemplate>
    {
        /// <summary>
        /// Created on first read of OnlinePaymentHelper and reused after that.
        /// </summary>
        private IOnlinePaymentViewController _onlinePaymentHelper;
        /// <summary>
        /// Cached answer for IsHybridLayout; null means it has not been worked out yet.
        /// </summary>
        private bool? _isHybridLayout;
        /// <summary>
        /// Event id shown for the quote. A new record or a layout change takes it from the
        /// container's next id, and a load takes it from the record. EventIdRead fills it lazily
        /// when it is still null.
        /// </summary>
        private string _lastEventIdRead;

        /// <summary>
        /// Chains to the injectable constructor with a new MessageBoxAlert.
        /// </summary>
        public EnterSalesQuoteController() : this(new MessageBoxAlert())
        {
        }

        public EnterSalesQuoteController(IMessageBoxAlert messageBoxAlert) : base(messageBoxAlert)
        {
        }

        /// <summary>
        /// Both UID properties give null when there is no record or no source, through the
        /// null-conditional chain.
        /// </summary>
        protected override Guid? DataRecordUID => DataRecord?.Source?.UID;

        protected override Guid? DataRecordLifecycleUID => DataRecord?.Source?.LifecycleUID;

        /// <summary>
        /// Clears the recurring and template-edit state before the parameters are read. This way
        /// values from an earlier initialisation do not survive when one of the early returns below
        /// is taken.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            LoadRecurringOnGetNewItem = false;
            RecurringSource = null;
            IsInEditTemplateMode = false;
            TemplateOfEditTemplateSource = null;

            if (EntInfo.Parameters == null)
                return;

            // The scheduling path needs at least three parameters: index 1 must be an
            // IScheduleList and index 2 a SaleQuoteActionParameter. With fewer parameters or other
            // types, the controller stays in normal entry mode.
            if (((object[]) EntInfo.Parameters).Count() < 3)
                return;

            var templateParam = ((object[]) EntInfo.Parameters)[1] as IScheduleList;
            var actionParam = ((object[]) EntInfo.Parameters)[2] as SaleQuoteActionParameter?;
            if (templateParam == null || !actionParam.HasValue)
                return;

            // Only SaleQuoteSubTransaction templates are acted on. Other template types, and
            // action values other than the two cases, leave every flag as cleared above.
            switch (templateParam.TemplateType)
            {
                case TemplateType.SaleQuoteSubTransaction:
                {
                    switch (actionParam)
                    {
                        // The quote is created from a schedule. LoadRecurringOnGetNewItem flows
                        // into GetResetParameters, so GetNewItem asks for the recurring data.
                        // MustExitOnSave also turns off SaveWithReset when the quote is saved.
                        case SaleQuoteActionParameter.New_ScheduleDocument:
                            RecurringSource = templateParam;
                            IsInRecurringMode = true;
                            LoadRecurringOnGetNewItem = true;
                            MustExitOnSave = true;
                            break;

                        // GetDataObject later uses EditTemplateSource.ActionId to fetch the
                        // container holding the template being edited.
                        case SaleQuoteActionParameter.Edit_ScheduleTemplate:
                            EditTemplateSource = templateParam;
                            IsInEditTemplateMode = true;
                            MustExitOnSave = true;
                            break;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// The four template operations hand straight to TemplateService with no extra logic here.
        /// </summary>
        public override void CopyEventToTemplate(ISaleQuote evt, ISaleQuoteTemplate template)
        {
            TemplateService.CopyEventToTemplate(evt, template);
        }

        public override ISaleQuote CreateEventFromTemplate(ISaleQuoteTemplate template)
        {
            return TemplateService.CreateEventFromTemplate(template);
        }

        public override ISaleQuoteTemplate CreateTemplateFromEvent(ISaleQuote evt)
        {
            return TemplateService.CreateTemplateFromEvent(evt);
        }

        public override IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleQuote evt)
        {
            return TemplateService.ValidateTemplateFromEvent(evt);
        }

        #region Layout methods

        /// <summary>
        /// Falls back to the base layout until a record exists.
        /// </summary>
        public override LayoutType GetCurrentLayoutType()
        {
            return DataRecord != null ? DataRecord.EnterSalesLayoutType : base.GetCurrentLayoutType();
        }

        /// <summary>
        /// Gives the business object's property map once a record exists, otherwise the base
        /// result.
        /// </summary>
        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            return DataRecord != null ? DataRecord.BusinessObject.Properties : base.GetCurrentProperties();
        }

        #endregion

        /// <summary>
        /// Re-exposes the base Context publicly, typed as IEnterSaleContext.
        /// </summary>
        public VALNEVIK.Huxley.UI.Model.Context.IEnterSaleContext Context => base.Context;

        #region EnterSalesQoute Methods

        /// <summary>
        /// Runs for a brand-new quote. It sets up the lines first, then takes the next event id for
        /// the current layout. Then it reads any card preselection from the parameters, adds
        /// freight and applies tax and status defaults.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UISaleQuote dataRecord)
        {
            var container = GetContainerObject<ISaleQuoteContainer>();
            SetupUiFieldObjectsForLines(dataRecord, container);
            _lastEventIdRead = GetNextEventIdFromContainer();
            ReferredActivitySlipTransactionId = dataRecord.ActivitySlipTransactionId;
            // Defaults the date to the sale date kept in the session, which
            // OnProcessContainerSuccess writes after a new quote is saved. If nothing is stored,
            // the client's today is used.
            dataRecord.DateOccurred = Context.SessionStore.GetDateTime(StoreKeys.SaleDate, DateUtility.TodayForClient());

            // Handles a two-entry parameter array of [card id, SalesLoadActionParameter]. It
            // preselects that card and records the load action.
            if (EntInfo.Parameters != null)
            {
                if (((object[]) EntInfo.Parameters).Length == 2)
                {
                    if (((object[]) EntInfo.Parameters)[0] is int)
                    {
                        if (((object[]) EntInfo.Parameters)[1] is SalesLoadActionParameter)
                        {
                            ICardLookup selectedCard;
                            // If the card id is not found among the lookups, no card is set, but
                            // the load action is still recorded below.
                            if (Context.TryGetLookupObject(Convert.ToInt32(((object[]) EntInfo.Parameters)[0]), out selectedCard))
                            {
                                dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(selectedCard);
                                SetupUIModel(dataRecord.Card);
                            }

                            // Nulling the card id slot makes the "is int" test fail on any later
                            // creation. So the same card is not preselected a second time.
                            SalesLoadAction = (SalesLoadActionParameter)((object[]) EntInfo.Parameters)[1];
                            ((object[]) EntInfo.Parameters)[0] = null;
                        }
                    }
                }
            }

            // In recurring mode with a card chosen, the freight tax code is also defaulted from
            // the customer's selling details.
            if (IsFreightLineRequired())
            {
                var saleFreight = Context.CreateService<ISaleQuoteService>().GetNewFreightLine();
                dataRecord.MakeFreightLine(saleFreight);
                
                if (IsInRecurringMode && dataRecord.Card != null && SelectedCard != null)
                {
                    var customerSellingDetails = SelectedCard.SellingDetails;
                    CheckAndDefaultFreightTaxCode(customerSellingDetails.FreightTaxCodeId, dataRecord);
                }
            }

            // Only manual entry takes the last-used tax-inclusive flag and the Open delivery
            // status. Recurring quotes keep the values loaded from the schedule.
            if (!IsInRecurringMode)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
                dataRecord.DeliveryStatus = UIDocumentAction.Open;
            }

            // Removing a time-billing line must also drop the activity slip transactions it
            // references; see LinesItemRemoved.
            dataRecord.Lines.ItemRemoved += LinesItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);
        }

        /// <summary>
        /// New Zealand compliance uses its own tax-code label resource, and every other region uses
        /// the general one.
        /// </summary>
        private void InitializeLocalizedTaxLabel(UISaleQuote dataRecord)
        {
            dataRecord.LocalizedTaxLabel = ComplianceRegion == ComplianceRegion.NewZealand
                ? Languages.EnterSalesBase_ddlTax_Code_NZ
                : Languages.EnterSalesBase_ddlTax_Code;
        }

        /// <summary>
        /// Fills the freight tax code only when none is set, so a code already on the record is
        /// never overwritten.
        /// </summary>
        private void CheckAndDefaultFreightTaxCode(int freightTaxCodeId, UISaleQuote dataRecord)
        {
            if (dataRecord.FreightTaxCode == null)
                dataRecord.FreightTaxCode = ConstructUIModel<ITaxCodeService, ITaxCode, VALNEVIK.Huxley.UI.Model.Facades.TaxCodes.UITaxCode>(freightTaxCodeId);
        }

        /// <summary>
        /// In template-edit mode the container is fetched by the template's ActionId with id 0, and
        /// the template is kept for the later save. Otherwise EntInfo.Id is required: a null id
        /// returns null. A missing container or quote raises ObjectNotFound.
        /// </summary>
        public override ISaleQuote GetDataObject()
        {
            ISaleQuoteContainer container;
            if (IsInEditTemplateMode)
            {
                container = Context.GetSaleQuoteContainerByid(0, true, EditTemplateSource.ActionId);
                TemplateOfEditTemplateSource = container.SaleQuoteTemplate;
            }
            else
            {
                if (EntInfo.Id == null)
                {
                    return null;
                }

                container = Context.GetSaleQuoteContainerByid((int) EntInfo.Id, false, 0);
            }

            if (container == null || container.SaleQuote == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);
            }

            return container.SaleQuote;
        }

        /// <summary>
        /// Lines store only an ActivityId. For each time-billing line with an id, the matching
        /// activity is found in the container's LineActivities and injected as a UI model. Lines
        /// whose id has no match are left without an activity.
        /// </summary>
        private void SetupUiFieldObjectsForLines(UISaleQuote dataRecord, ISaleQuoteContainer container)
        {
            // Handle any lines that reference objects outside of the DataRecord containing object
            var timeBillingLines = dataRecord.Lines.OfType<UISaleQuoteFinancialLine>();
            foreach (var itemLookupLine in timeBillingLines.OfType<UISaleQuoteTimeBillingLine>())
            {
                if (itemLookupLine.BusinessObject.ActivityId.HasValue)
                {
                    var activity = container.LineActivities.FirstOrDefault(i => i.Id.Equals(itemLookupLine.BusinessObject.ActivityId.GetValueOrDefault()));
                    if (activity != null)
                    {
                        itemLookupLine.InjectActivity(ConstructUIModel<IActivity, UIActivity>(activity));
                    }
                }
            }
        }

        /// <summary>
        /// Runs for an existing quote. Unlike the new-record path, the event id comes from the
        /// record itself, and the card comes from the saved quote's CardId.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISaleQuote dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            var container = GetContainerObject<ISaleQuoteContainer>();
            _lastEventIdRead = dataRecord.EventId;
            if (container.SaleQuote.CardId.HasValue)
            {
                ICardLookup selectedCard;
                if (Context.TryGetLookupObject(container.SaleQuote.CardId.Value, out selectedCard))
                {
                    dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(selectedCard);
                    SetupUIModel(dataRecord.Card);
                }
            }

            SetupUiFieldObjectsForLines(dataRecord, container);
            ReferredActivitySlipTransactionId = dataRecord.ActivitySlipTransactionId;

            // Customer selling details drive two defaults. One is the freight tax code, used only
            // if freight applies and none is set yet. The other is the customer tax code, used
            // when the customer is flagged to use its own code; if that code is not found among
            // the reference objects, it is set to null.
            if (SelectedCard != null)
            {
                var customerSellingDetails = SelectedCard.SellingDetails;

                if (IsFreightLineRequired() && customerSellingDetails != null)
                {
                    CheckAndDefaultFreightTaxCode(customerSellingDetails.FreightTaxCodeId, dataRecord);
                }

                if (customerSellingDetails != null && customerSellingDetails.UseCustomerTaxCode)
                {
                    DataRecord.CustomerTaxCode = Context.TryGetReferenceObject<ITaxCode>(customerSellingDetails.TaxCodeId, out ITaxCode customerTaxCode) 
                        ? ConstructUIModel<ITaxCode, VALNEVIK.Huxley.UI.Model.Facades.TaxCodes.UITaxCode>(customerTaxCode) 
                        : null;                    
                }
            }

            // Records the quote total at load time as the original balance due.
            OriginalBalanceDue = dataRecord.Amount.Value;

            DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;

            ResetDefaultAccountsInLines();
            SetSavedInfo(dataRecord.BusinessObject);
            // The handler is attached only after the lines are set up, so loading the record does
            // not trigger slip-transaction removal.
            dataRecord.Lines.ItemRemoved += LinesItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);
        }

        internal override void SetLineByConsolidate(UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            // WIP not supported yet
            throw new NotImplementedException("WIP does not support Sale Quotes");
        }

        internal override void SetActivitySlipTransLine(UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            // WIP not supported yet
            throw new NotImplementedException("WIP does not support Sale Quotes");
        }

        /// <summary>
        /// Only time-billing lines carry activity slip references; other removed lines need no
        /// cleanup.
        /// </summary>
        private void LinesItemRemoved(UIObject item)
        {
            var timeBillingLine = item as UISaleQuoteTimeBillingLine;
            if (timeBillingLine != null)
            {
                RemoveActivitySlipTransactionLinesReferenced(timeBillingLine);
            }
        }

        /// <summary>
        /// Copies the selected card's credit terms onto the quote; nothing changes when no card is
        /// selected.
        /// </summary>
        public override void SetSelectedCardPaymentDetails()
        {
            if (SelectedCard != null)
            {
                DataRecord.CreditTerms = ConstructUIModel<ITerm, UITerm>(SelectedCard.Terms.Term);
            }
        }

        /// <summary>
        /// Returns 0 instead of touching DataRecord before it is loaded.
        /// </summary>
        protected override int GetLineCount()
        {
            return IsDataRecordLoaded ? DataRecord.Lines.Count() : 0;
        }

        /// <summary>
        /// Returns true with no change when there is no record or the layout is the same; it
        /// returns false only when the base refuses the switch. Every line is pulled out, and lines
        /// are copied back only if copyLines is set and neither layout is Item or TimeBilling. For
        /// example, Service to Professional with copyLines keeps the lines, while Service to Item
        /// drops them all.
        /// </summary>
        public override bool SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            if (DataRecord != null && DataRecord.EnterSalesLayoutType != layoutType)
            {
                if (!base.SetLayoutType(layoutType, copyLines))
                {
                    return false;
                }

                var container = GetContainerObject<ISaleQuoteContainer>();
                var cardId = GetSelectedCardId();
                Context.UpdateContext(cardId.GetValueOrDefault());

                var formerLinesList = new List<IUIEnterSalesLineBase>();
                var existingLayoutType = DataRecord.EnterSalesLayoutType;

                // Save Current List of Activity Lines
                for (var i = DataRecord.Lines.Count; i > 0; i--)
                {
                    formerLinesList.Add(DataRecord.Lines.FirstOrDefault());
                    DataRecord.Lines.RemoveAt(0);
                }

                var copyAllowed = copyLines
                                  && existingLayoutType != LayoutType.Item
                                  && layoutType != LayoutType.Item
                                  && existingLayoutType != LayoutType.TimeBilling
                                  && layoutType != LayoutType.TimeBilling;

                // Must be set before the copy, because AddNewLine picks the normal-line type from
                // EnterSalesLayoutType. Copied lines therefore take the new layout's line type.
                DataRecord.EnterSalesLayoutType = layoutType;

                if (copyAllowed)
                {
                    // Copying lines to conform with Product Specifications
                    foreach (var line in formerLinesList)
                    {
                        CloneEnterSalesDataRecordLineItem(AddNewLine(line.LineType), line);
                    }
                }

                // Refreshed after the layout is set, since Miscellaneous quotes draw from
                // NextMiscSaleQuoteId and the other layouts from NextSaleQuoteId.
                _lastEventIdRead = GetNextEventIdFromContainer();
                if (IsFreightLineRequired())
                {
                    var saleFreight = Context.CreateService<ISaleQuoteService>().GetNewFreightLine();
                    DataRecord.MakeFreightLine(saleFreight);
                    // The freight tax code is defaulted from the container only when a card is
                    // selected.
                    if (cardId != null)
                    {
                        var freightTaxCodeId = container.FreightTaxCodeId;
                        CheckAndDefaultFreightTaxCode(freightTaxCodeId, DataRecord);
                    }
                }
                else
                {
                    DataRecord.RemoveFreightLine();
                }
            }

            return true;
        }

        /// <summary>
        /// For quotes, both the amount and the balance due report the record's total amount.
        /// </summary>
        public override decimal GetSaleAmount()
        {
            return DataRecord.Amount.Value;
        }

        public override decimal GetSaleBalanceDue()
        {
            return DataRecord.Amount.Value;
        }

        /// <summary>
        /// Reports DataRecord.FirstValidationResults().
        /// </summary>
        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        /// <summary>
        /// Does nothing unless the form is a sale quote. It copies the reset parameters,
        /// template-edit state, quote and any activity slip transaction into the container, and
        /// adds the record's local validation results.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
#pragma warning disable IDE0046
            if (Context.SaleFormType != EnterSalesFormType.SaleQuote)
            {
                return;
            }
#pragma warning restore IDE0046
            
            base.SetContainerWithObjectsToProcess(container, results);

            var saleQuoteContainer = container as ISaleQuoteContainer;
            if (saleQuoteContainer == null)
            {
                return;
            }

            saleQuoteContainer.ResetParameters = GetResetParameters();
            saleQuoteContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            saleQuoteContainer.TemplateOfEditTemplateSource = TemplateOfEditTemplateSource;

            saleQuoteContainer.SaleQuote = DataRecord.BusinessObject;
            if (ActivitySlipTransaction != null)
            {
                saleQuoteContainer.ActivitySlipTransactions = new List<IActivitySlipTransaction> {ActivitySlipTransaction.BusinessObject};
            }

            IUIValidatableLocal dataRecord = DataRecord;
            results.AddRange(dataRecord.ValidationResultsLocal());

            // The screen resets for another entry after the save only if it is not reversing, not
            // exiting on save and not closing on record. For example, a quote opened from a
            // schedule sets MustExitOnSave, so this is false.
            Context.SaveWithReset = !InReversalMode
                                    && !MustExitOnSave
                                    && !CloseOnRecord;
        }

        /// <summary>
        /// After a successful quote save, the record is marked clean. Outside template-edit mode,
        /// the comment, a cleared load action and the tax-inclusive choice are stored for the next
        /// entry. New quotes also store the date read by OnAfterDataRecordCreated and reset the
        /// entry.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
#pragma warning disable IDE0046
            if (Context.SaleFormType != EnterSalesFormType.SaleQuote)
            {
                return;
            }
#pragma warning restore IDE0046
            base.OnProcessContainerSuccess();

            DataRecord.ResetIsDirty();
            if (!IsInEditTemplateMode)
            {
                Context.SessionStore.SetString(StoreKeys.SaleComment, DataRecord.Comment);
                SessionStore.SetInt(StoreKeys.SaleLoadAction, 0);
                LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            }
            
            if (EntInfo.Mode == EditMode.New)
            {
                Context.SessionStore.SetDateTime(StoreKeys.SaleDate, DataRecord.DateOccurred.Date);
                ResetSaleEntry();
            }
        }

        #endregion

        #region Source Document Access

        /// <summary>
        /// Appends a fresh item line; the line is returned even when null, but only added when it
        /// is not null.
        /// </summary>
        public override IUIEnterSalesLineBase AddNewItemLine()
        {
            var saleLine = GetNewItemLine();
            if (saleLine != null)
            {
                DataRecord.Lines.Add((UISaleQuoteLineBase)saleLine);
            }

            return saleLine;
        }

        /// <summary>
        /// Stamps the base-generated lifecycle id onto the source quote, so DataRecordLifecycleUID
        /// reports the same value.
        /// </summary>
        protected override Guid LifecycleUid()
        {
            var lifecycleUid = base.LifecycleUid();

            ISaleQuote evt = DataRecord?.Source;
            if (evt != null)
            {
                evt.LifecycleUID = lifecycleUid;
            }

            return lifecycleUid;
        }

        #endregion
        #region Lines Access

        private UISaleQuoteHeaderLine GetNewHeaderLine()
        {
            return ConstructUIModel<ISaleQuoteHeaderLine, UISaleQuoteHeaderLine>(((ISaleQuoteService)ObjectService).GetNewHeaderLine());
        }

        private UISaleQuoteSubTotalLine GetNewSubTotalLine()
        {
            var line = ConstructUIModel<ISaleQuoteSubTotalLine, UISaleQuoteSubTotalLine>(((ISaleQuoteService)ObjectService).GetNewSubTotalLine());            
            // Sets the subtotal line's fixed default text.
            line.DefaultDescription = "Subtotal";
            return line;
        }

        private UISaleQuoteTimeBillingLine GetNewTimeBillingLine()
        {
            return ConstructUIModel<ISaleQuoteTimeBillingLine, UISaleQuoteTimeBillingLine>(((ISaleQuoteService)ObjectService).GetNewTimeBillingLine());
        }

        /// <summary>
        /// Card id comes first from parameter 0 when parameter 1 is a SalesLoadActionParameter,
        /// then from a non-zero SavedCardId, and otherwise is null.
        /// </summary>
        protected int? EntityInfo_GetCardId()
        {
            if (EntInfo.GetParameterType(1) == typeof(SalesLoadActionParameter))
            {
                return EntInfo.GetParameter<int>(0);
            }

            if (Context.SavedCardId != 0)
            {
                return Context.SavedCardId;
            }

            return null;
        }


        /// <summary>
        /// Builds the request for a new container. ActionId is 0 without a recurring source, and
        /// the layout comes from the session, defaulting to Service.
        /// </summary>
        public ISaleQuoteResetParameters GetResetParameters()
        {
            var resetParameters = new SaleQuoteResetParameters();

            resetParameters.CardId = EntityInfo_GetCardId();
            resetParameters.LoadRecurring = LoadRecurringOnGetNewItem;
            resetParameters.ActionId = RecurringSource == null ? 0 : RecurringSource.ActionId;
            resetParameters.SessionLayout = SessionStore.Get<LayoutType>(StoreKeys.SaleLayout, LayoutType.Service);
            return resetParameters;
        }

        /// <summary>
        /// Clears the container context first, then requests a new container; a missing container
        /// or quote raises ObjectNotFound.
        /// </summary>
        public override ISaleQuote GetNewItem()
        {
            ((IUIContainerContext)Context).ResetContainer();

            var resetParameters = GetResetParameters();

            var container = Context.GetCompositeObjectNewSaleQuoteContainer(resetParameters);
            if (container == null || container.SaleQuote == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);
            }

            return container.SaleQuote;
        }

        private UISaleQuoteItemLine GetNewItemLine()
        {
            return ConstructUIModel<ISaleQuoteItemLine, UISaleQuoteItemLine>(((ISaleQuoteService)ObjectService).GetNewItemLine());
        }

        /// <summary>
        /// Only the Miscellaneous, Professional and Service layouts map to financial lines here,
        /// and any other layout throws. Callers handle Item and TimeBilling before reaching this
        /// method.
        /// </summary>
        private UISaleQuoteLineBase GetNewLine(LayoutType type)
        {
            switch (type)
            {
                case LayoutType.Miscellaneous:
                    return ConstructUIModel<ISaleQuoteFinancialLine, UISaleQuoteLine>(((ISaleQuoteService)ObjectService).GetNewMiscellaneousLine());
                case LayoutType.Professional:
                    return ConstructUIModel<ISaleQuoteFinancialLine, UISaleQuoteLine>(((ISaleQuoteService)ObjectService).GetNewProfessionalLine());
                case LayoutType.Service:
                    return ConstructUIModel<ISaleQuoteFinancialLine, UISaleQuoteLine>(((ISaleQuoteService)ObjectService).GetNewLine());
                default:
                    throw new ArgumentException("Invalid Sale Layout type");
            }
        }

        /// <summary>
        /// Picks the line kind from the line collection's own LayoutType, then places it with
        /// AddQuoteLine.
        /// </summary>
        public override void AddLine(object currentRow)
        {
            UISaleQuoteLineBase line;
            switch (DataRecord.Lines.LayoutType)
            {
                case LayoutType.Item:
                    line = GetNewItemLine();
                    break;
                case LayoutType.TimeBilling:
                    line = GetNewTimeBillingLine();
                    break;
                default:
                    line = GetNewLine(DataRecord.Lines.LayoutType);
                    break;
            }

            AddQuoteLine(currentRow, line);
        }

        public override void AddHeaderLine(object currentRow)
        {
            AddQuoteLine(currentRow, GetNewHeaderLine());
        }

        public override void AddSubTotalLine(object currentRow)
        {
            AddQuoteLine(currentRow, GetNewSubTotalLine());
        }

        /// <summary>
        /// Inserts the new line at the reference row's index, which pushes that row down one place.
        /// The row is matched by business-object reference. If no row matches, the index stays 0
        /// and the line goes to the top; a current row that is not a quote line means the new line
        /// is appended.
        /// </summary>
        private void AddQuoteLine(object currentRow, UISaleQuoteLineBase line)
        {
            if (currentRow is UISaleQuoteLineBase)
            {
                var refLine = (UISaleQuoteLineBase)currentRow;
                var refLineIndex = 0;

                // locate current ref in sale dr
                for (var i = 0; i < DataRecord.Lines.Count; i++)
                {
                    if (ReferenceEquals(DataRecord.Lines[i].BusinessObject, refLine.BusinessObject))
                    {
                        refLineIndex = i;
                        break;
                    }
                }

                DataRecord.Lines.Insert(refLineIndex, line);
            }
            else
            {
                DataRecord.Lines.Add(line);
            }
        }

        /// <summary>
        /// Line types other than Header, SubTotal and Normal leave the result null, so nothing is
        /// added and null is returned.
        /// </summary>
        public override IUIEnterSalesLineBase AddNewLine(EnterSalesLineTypes lineType)
        {
            IUIEnterSalesLineBase newSaleLine = null;
            switch (lineType)
            {
                case EnterSalesLineTypes.Header:
                    newSaleLine = GetNewHeaderLine();
                    break;
                case EnterSalesLineTypes.SubTotal:
                    newSaleLine = GetNewSubTotalLine();
                    break;
                case EnterSalesLineTypes.Normal:
                    switch (DataRecord.EnterSalesLayoutType)
                    {
                        case LayoutType.Item:
                            newSaleLine = GetNewItemLine();
                            break;
                        case LayoutType.TimeBilling:
                            newSaleLine = GetNewTimeBillingLine();
                            break;
                        default:
                            newSaleLine = GetNewLine(DataRecord.EnterSalesLayoutType);
                            break;
                    }

                    break;
            }

            if (newSaleLine != null)
            {
                DataRecord.Lines.Add(newSaleLine as UISaleQuoteLineBase);
            }

            return newSaleLine;
        }

        protected override bool IsTaxInclusive
        {
            get { return DataRecord.IsTaxInclusive; }
            set { DataRecord.IsTaxInclusive = value; }
        }

        /// <summary>
        /// Counts the lines before the first one whose business object equals the given line's.
        /// When none matches, the result equals Count, which GetLineInPosition turns into null.
        /// </summary>
        protected override int GetLinePosition(IUIEnterSalesLineBase line)
        {
            return DataRecord.Lines.TakeWhile(item => !item.BusinessObject.Equals(line.BusinessObject)).Count();
        }

        protected override IUIEnterSalesLineBase GetLineInPosition(int position)
        {
            // Any position outside 0 to Count-1 gives null rather than throwing.
            return 0 <= position && position < DataRecord.Lines.Count ? DataRecord.Lines[position] : null;
        }

        #endregion

        /// <summary>
        /// A template that leaves the date at or before DateTime.MinValue gets the client's current
        /// time instead.
        /// </summary>
        public override void LoadTemplateAsNewSales()
        {
            base.LoadTemplateAsNewSales();
            if (DataRecord.DateOccurred <= DateTime.MinValue)
                DataRecord.DateOccurred = DateUtility.NowForClient();
        }

        /// <summary>
        /// Gives null when there is no container or the id is blank. EventIdRead then falls back to
        /// GetNextEventIdFromService.
        /// </summary>
        private string GetNextEventIdFromContainer()
        {
            var container = GetContainerObject<ISaleQuoteContainer>();
            if (container == null)
            {
                return null;
            }

            var nextEventId = GetCurrentLayoutType() == LayoutType.Miscellaneous ?
                container.NextMiscSaleQuoteId :
                container.NextSaleQuoteId;

            if (!string.IsNullOrWhiteSpace(nextEventId))
            {
                return nextEventId;
            }

            return null;
        }

        /// <summary>
        /// Asks the service for the next id, using the miscellaneous sequence for the Miscellaneous
        /// layout and the normal sequence otherwise.
        /// </summary>
        private string GetNextEventIdFromService()
        {
            return GetCurrentLayoutType() == LayoutType.Miscellaneous
                    ? ((ISaleQuoteService)ObjectService).GetNextMiscEventId()
                    : ((ISaleQuoteService)ObjectService).GetNextEventId();
        }
        public override IOnlinePaymentViewController OnlinePaymentHelper => _onlinePaymentHelper ?? (_onlinePaymentHelper = new OnlinePaymentViewController<UISaleQuote>(this));

        /// <summary>
        /// The service takes an array of ids, so the single quote id is wrapped in one.
        /// </summary>
        public override void SetDocumentAction(DocumentAction documentAction, int saleId)
        {
            ((ISaleQuoteService)ObjectService).UpdateDocumentAction(new []{saleId}, documentAction);
        }

        public override FormInvoiceStatus FormInvoiceStatus => FormInvoiceStatus.Quote;


        public override bool CurrencyAndExchangeRateAreEditable => true;

        public override void StoreUIDataInput()
        {
            LastSalesSaved = GetDataRecord().BusinessObject;
        }

        /// <summary>
        /// Off whenever the company preference is off or no record exists. Otherwise it is worked
        /// out once and cached. It is true when item lines sit with ordinary quote lines, or
        /// time-billing lines sit with ordinary quote lines; &amp;&amp; binds tighter than ||.
        /// </summary>
        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout) return false;

                var dataRecord = DataRecord;
                if (dataRecord == null)
                    return false;

                if (!_isHybridLayout.HasValue)
                {
                    var lines = dataRecord.GetLines();
                    _isHybridLayout =
                        lines.Any(x => x is UISaleQuoteItemLine) &&
                        lines.Any(x => x is UISaleQuoteLine) ||
                        lines.Any(x => x is UISaleQuoteTimeBillingLine) &&
                        lines.Any(x => x is UISaleQuoteLine);
                }

                return _isHybridLayout.Value;
            }
        }

        /// <summary>
        /// Email content attached to the container takes precedence; otherwise it is fetched from
        /// the service for the saved quote id.
        /// </summary>
        public override ICustomEmailContent CustomEmailContent
        {
            get
            {
                var saleContainer = GetContainerObject<ISaleQuoteContainer>();

                if (saleContainer.CustomEmailContent != null)
                {
                    return saleContainer.CustomEmailContent;
                }

                return Context.CreateService<ICustomEmailContentService>().GetCustomEmailContent(EmailType.SaleQuote, SavedId);
            }
        }

        /// <summary>
        /// Returns the cached id, or fills it from the container and then the service. The first
        /// non-null value is kept for later reads.
        /// </summary>
        public override string EventIdRead => _lastEventIdRead ?? (_lastEventIdRead = (GetNextEventIdFromContainer() ?? GetNextEventIdFromService()));

    }
}
