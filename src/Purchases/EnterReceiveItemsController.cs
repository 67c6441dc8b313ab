/*
 * Drives a screen that receives items against a purchase order. It gets a purchase order through
 * the context's receive-items container and wraps it in a UI record with item, header, subtotal
 * and optional freight lines. It fills defaults from the selected supplier card, checks received
 * quantities and projected inventory, and writes the record back into the container for saving.
 * GetNewItem reads the load action from the entity info, builds reset parameters and sets the
 * conversion state that OnAfterDataRecordCreated later reads. The bank and electronic-payment
 * fields are filled once on record creation and reused by the recap, cheque and container-packing
 * methods.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.OrderQuote;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.BaseControllers;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Base.ViewInterface;
using VALNEVIK.Huxley.API.Entities.Lines.Bases;
using VALNEVIK.Huxley.UI.Framework.Utilities;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Receive-items version of the enter-purchases controller. Most members cast DataRecord to
    /// UIPurchaseOrder, so they expect a record to be loaded unless they check for null themselves.
    /// </summary>
    public class EnterReceiveItemsController : EnterPurchasesControllerBase<IIntPurchaseOrderService, IPurchaseOrder,
        UIPurchaseOrderReceiveItemEventList, UIPurchaseOrderReceiveItemEvent, IPurchaseOrderTemplateService,
        IPurchaseOrderTemplate>
    {
        /// <summary>
        /// Display text for the bank account, built as the lookup's DisplayAccountText, three
        /// spaces, then AccountName.
        /// </summary>
        private string _bankAccountName = "";
        /// <summary>
        /// Zero means the bank and electronic-payment fields have not been filled yet.
        /// OnAfterDataRecordCreated fills them only while this is zero, so they are loaded once per
        /// controller.
        /// </summary>
        private int _bankAccountId;
        /// <summary>
        /// Id of the container's electronic payment account. It is passed with the bank id to
        /// CreatePayBillEvent and to the container.
        /// </summary>
        private int _electronicPaymentAccountId;
        private string _electronicPaymentName = "";
        /// <summary>
        /// Payment-source flags. On first record creation they are set to bank true and electronic
        /// payment false, then copied to the record and the container.
        /// </summary>
        private bool _isBank;
        private bool _isElectronicPayment;
        /// <summary>
        /// Backing field for SetLastUsedParameters. It starts true, so a successful save keeps the
        /// comment and date for the next entry unless a caller turns it off.
        /// </summary>
        private bool _setLastUsedParameters = true;
        /// <summary>
        /// Cached next event id. EventIdRead fills it lazily, and OnAfterDataRecordCreated
        /// overwrites it with the container's value.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Cached hybrid-layout answer. Null means it has not been computed; once set, nothing in
        /// this class clears it.
        /// </summary>
        private bool? _isHybridLayout;

        /// <summary>
        /// Parameterless constructor that chains to the main one with a new MessageBoxAlert.
        /// </summary>
        public EnterReceiveItemsController() : this(new MessageBoxAlert())
        {
        }

        /// <summary>
        /// Set when GetNewItem handles a ReceiveOrderItems action. After that, the load-action
        /// lookup returns NoAction, so later resets build empty reset parameters instead of
        /// converting the order again.
        /// </summary>
        private bool _alreadyConverted;
        /// <summary>
        /// The purchase order this receive event was converted from. OnAfterDataRecordCreated
        /// copies it onto the record, and ConvertedOrder exposes it.
        /// </summary>
        private IPurchaseOrder _convertedOrder;

        /// <summary>
        /// Main constructor; the alert service is handed to the base controller.
        /// </summary>
        public EnterReceiveItemsController(IMessageBoxAlert messageBoxAlert)
            : base(messageBoxAlert)
        {
        }

        /// <summary>
        /// Returns base.Context typed as IEnterPurchaseContext, which gives access to the
        /// receive-items container calls used below.
        /// </summary>
        private IEnterPurchaseContext Context
        {
            get { return base.Context; }
        }

        /// <summary>
        /// The three template operations pass straight through to TemplateService with no local
        /// logic.
        /// </summary>
        public override void CopyEventToTemplate(IPurchaseOrder evt, IPurchaseOrderTemplate template) => TemplateService.CopyEventToTemplate(evt, template);
        public override IPurchaseOrder CreateEventFromTemplate(IPurchaseOrderTemplate template) => TemplateService.CreateEventFromTemplate(template);
        public override IPurchaseOrderTemplate CreateTemplateFromEvent(IPurchaseOrder evt) => TemplateService.CreateTemplateFromEvent(evt);

        /// <summary>
        /// Switching layout rebuilds the line list. It does nothing when no record is loaded or the
        /// layout is unchanged.
        /// </summary>
        public override void SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            if (DataRecord == null || ((UIPurchaseOrder)DataRecord).EnterPurchasesLayoutType == layoutType)
                return;

            // All current lines are moved here first, so the record's list is empty before any
            // lines are copied back.
            var lines = new List<IUIEnterPurchasesLineBase>();

            var count = ((UIPurchaseOrder)DataRecord).Lines.Count;
            // Takes the first line and removes index 0, once per original line. This moves the
            // lines in order until the record has none left.
            for (var i = 0; i < count; i++)
            {
                lines.Add(((UIPurchaseOrder)DataRecord).Lines.FirstOrDefault());
                ((UIPurchaseOrder)DataRecord).Lines.RemoveAt(0);
            }

            // The old layout is captured before it is overwritten, because the copy decision below
            // needs both the old and the new value.
            var oldLayout = ((UIPurchaseOrder)DataRecord).EnterPurchasesLayoutType;
            ((UIPurchaseOrder)DataRecord).EnterPurchasesLayoutType = layoutType;

            // Lines are re-created as new lines of the same LineType and cloned from the old ones
            // only when copyLines is set and neither layout is Separated. Otherwise the removed
            // lines are dropped.
            if (copyLines)
                if (oldLayout != LayoutType.Separated && layoutType != LayoutType.Separated)
                    foreach (var line in lines)
                        CloneEnterPurchaseDataRecordLineItem(AddNewLine(line.LineType), line);

            // A freight line is rebuilt with no source line and its tax code is filled from the
            // supplier when needed; otherwise any freight line is removed.
            if (IsFreightLineRequired())
            {
                ((UIPurchaseOrder)DataRecord).MakeFreightLine(null);
                CheckAndDefaultFreightTaxCode(SelectedCard, DataRecord);
            }
            else
            {
                ((UIPurchaseOrder)DataRecord).RemoveFreightLine();
            }
        }

        /// <summary>
        /// Uses the record's layout when a record is loaded, otherwise the base default.
        /// </summary>
        public override LayoutType GetCurrentLayoutType()
        {
            if (DataRecord != null)
                return ((UIPurchaseOrder)DataRecord).EnterPurchasesLayoutType;
            return base.GetCurrentLayoutType();
        }

        /// <summary>
        /// Returns the business object's property map when a record exists, otherwise the base
        /// controller's.
        /// </summary>
        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            if (DataRecord != null)
                return ((UIPurchaseOrder)DataRecord).BusinessObject.Properties;
            return base.GetCurrentProperties();
        }

        /// <summary>
        /// Fills header fields from the selected supplier card. It returns early when the record
        /// has no card, so nothing is changed without one.
        /// </summary>
        public override void SetDefaultValuesForCard()
        {
            if (((UIPurchaseOrder)DataRecord).Card == null)
                return;

            ((UIPurchaseOrder)DataRecord).Memo = "Purchase; " + ((UIPurchaseOrder)DataRecord).Card.CardName;

            // The supplier tax code is set only when the card asks for it; otherwise it is cleared
            // to null.
            if (SelectedCard.BuyingDetails.UseSupplierTaxCode)
                ((UIPurchaseOrder)DataRecord).SupplierTaxCode = SelectedCard.BuyingDetails.TaxCode;
            else
                ((UIPurchaseOrder)DataRecord).SupplierTaxCode = null;

            // The freight tax code is copied from the card only when a freight line is required.
            if (IsFreightLineRequired())
                ((UIPurchaseOrder)DataRecord).FreightTaxCode = SelectedCard.BuyingDetails.FreightTaxCode;
            // Uses the card's purchase comment if it has one, otherwise the comment kept from the
            // last save.
            if (SelectedCard.BuyingDetails.PurchaseComment != null)
                ((UIPurchaseOrder)DataRecord).Comment = SelectedCard.BuyingDetails.PurchaseComment.Description;
            else
                ((UIPurchaseOrder)DataRecord).Comment = LastUsedComment;

            ((UIPurchaseOrder)DataRecord).DeliveryStatus = SelectedCard.BuyingDetails.PurchaseDelivery;
            ((UIPurchaseOrder)DataRecord).ShippingMethod = SelectedCard.BuyingDetails.ShippingMethod;
            ((UIPurchaseOrder)DataRecord).CreditTerms.PaymentType = SelectedCard.BuyingDetails.CreditTerms.PaymentType;
            ((UIPurchaseOrder)DataRecord).CreditTerms.NumberOfDaysForBalanceDue = SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue;
            ((UIPurchaseOrder)DataRecord).CreditTerms.NumberOfDaysForDiscount = SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForDiscount;
            ((UIPurchaseOrder)DataRecord).CreditTerms.ChargeForLatePayment = SelectedCard.BuyingDetails.CreditTerms.ChargeForLatePayment;
            ((UIPurchaseOrder)DataRecord).CreditTerms.DiscountForEarlyPayment = SelectedCard.BuyingDetails.CreditTerms.DiscountForEarlyPayment;
            ((UIPurchaseOrder)DataRecord).CreditTerms = SelectedCard.BuyingDetails.CreditTerms;

            ((UIPurchaseOrder)DataRecord).SetCardForAddress(((UIPurchaseOrder)DataRecord).Card, true);
        }

        /// <summary>
        /// Returns zero when no record is loaded, so callers can ask before the record exists.
        /// </summary>
        protected override int GetLineCount()
        {
            if (IsDataRecordLoaded)
                return ((UIPurchaseOrder)DataRecord).Lines.Count();
            return 0;
        }

        /// <summary>
        /// Outstanding units are counted only in the Separated layout; every other layout returns
        /// zero.
        /// </summary>
        protected override decimal ItemsToReceive()
        {
            if (((UIPurchaseOrder)DataRecord).EnterPurchasesLayoutType == LayoutType.Separated)
            {
                // Sums UnitCount minus UnitReceived over the receive-item lines only. For example,
                // lines of 10/4 and 5/5 give 6 + 0 = 6.
                var amount = new decimal();
                var count = ((UIPurchaseOrder)DataRecord).Lines.Count;
                for (var i = 0; i < count; i++)
                {
                    var itemLine = ((UIPurchaseOrder)DataRecord).Lines[i] as UIPurchaseOrderReceiveItemEventLine;
                    if (itemLine != null)
                        amount += itemLine.UnitCount - itemLine.UnitReceived;
                }
                return amount;
            }
            return decimal.Zero;
        }

        /// <summary>
        /// Returns whatever the record reports from FirstValidationResults.
        /// </summary>
        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return ((UIPurchaseOrder)DataRecord).FirstValidationResults();
        }

        /// <summary>
        /// The next event id is read from the container once and then cached, so later reads do not
        /// go back to the container until a new record is created.
        /// </summary>
        public override string EventIdRead
        {
            get
            {
                if (_lastEventIdRead == null)
                    _lastEventIdRead = Context.GetContainerObject().NextEventId;
                return _lastEventIdRead;
            }
        }

        /// <summary>
        /// Fills a newly created record from the receive-items container.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIPurchaseOrderReceiveItemEvent dataRecord)
        {
            var container = (IReceiveItemsContainer)Context.GetContainerObject();
            // A receive-items record is always created outside recurring mode.
            IsInRecurringMode = false;
            // Refreshes the cached event id so EventIdRead matches this new record.
            _lastEventIdRead = container.NextEventId;
            dataRecord.ReceiveItemEvent = container.ReceiveItemEvent;

            // When the container carries a supplier, a UI supplier is built from it and stored as
            // the selected card before lines and freight are set up.
            if (container.SelectedSupplier != null)
            {
                var supplier = ConstructUIModel<ISupplier, UISupplier>(container.SelectedSupplier);
                SetupUIModel(supplier);
                _selectedCard = supplier;

                // The assigned currency lookup is set before the currency is injected into it,
                // because the injection goes through the AssignedCurrency just set.
                if (container.SupplierAssignedCurrencyLookup != null)
                    _selectedCard.AssignedCurrency =
                        ConstructUIModel<ICurrencyLookup, UICurrencyLookup>(container.SupplierAssignedCurrencyLookup);
                if (container.SupplierAssingedCurrency != null)
                    _selectedCard.AssignedCurrency.InjectUICurrency(
                        ConstructUIModel<ICurrency, UICurrency>(container.SupplierAssingedCurrency));

                // Copies only the purchase comment id from the container supplier's buying details
                // onto the UI card.
                if (container.SelectedSupplier.BuyingDetails != null)
                    _selectedCard.BuyingDetails.PurchaseCommentId = container.SelectedSupplier.BuyingDetails.PurchaseCommentId;
            }

            // Lines are generated from the container before the freight line and conversion values
            // are applied.
            dataRecord.GeneratePurchaseOrderLines(container.NewReceiveItemLines);

            // The freight tax code is defaulted here only for records converted from an order;
            // other new records leave it unset at this point.
            if (IsFreightLineRequired())
            {
                dataRecord.MakeFreightLine(container.NewFreightLine);
                if (_alreadyConverted)
                {
                    CheckAndDefaultFreightTaxCode(SelectedCard, dataRecord);
                }
            }

            dataRecord.ConvertedFromOrder = _convertedOrder;

            if (_convertedOrder != null)
            {
                // A converted order's amount already paid is carried over as paid today, in both
                // currencies, but only when it is non-zero.
                if (_convertedOrder.PaidToDate.Value != decimal.Zero)
                {
                    dataRecord.PaidToday = _convertedOrder.PaidToDate.Value;
                    dataRecord.PaidTodayForeign = _convertedOrder.PaidToDateForeign;
                }
                // A converted record is dated today instead of using the last-used date.
                dataRecord.DateOccurred = DateUtility.TodayForClient();

                // Shows an information warning when the converted order has non-inventoried items.
                if (container.HasNonInventoriedItem)
                    MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Enum_UIValidationCode_UIPOReceiveItem_NonInventoriedItemWarning,
                        MessageBoxAlertButtons.OK);
            }
            else
            {
                // A record that is not converted takes its tax-inclusive flag and date from the
                // last save.
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
                dataRecord.DateOccurred = LastUsedDateOccurred;
            }

            foreach (var itemLine in ((UIPurchaseOrder)dataRecord).Lines.OfType<UIPurchaseOrderReceiveItemEventLine>())
            {
                //Basically, ReceiveUnitCount is the 'quantity' to be receive. 
                //We will use the UnitCount to keep track of the outstanding qty from Purchase Order.
                itemLine.PurchaseOrderUnitCount = itemLine.UnitCount;
            }

            // Runs only on the first record this controller creates; later records reuse the
            // stored ids and names, and only this first pass copies them onto the record.
            if (_bankAccountId == 0)
            {
                _bankAccountId = container.BankAccount.Id;
                var accountLookup = new UIAccountLookup(container.BankAccount);
                _bankAccountName = accountLookup.DisplayAccountText + "   " + accountLookup.AccountName;
                _electronicPaymentAccountId = container.ElectronicPaymentAccount.Id;
                var eftAccountLookup = new UIAccountLookup(container.ElectronicPaymentAccount);
                _electronicPaymentName = eftAccountLookup.DisplayAccountText + "   " + eftAccountLookup.AccountName;
                _isBank = true;
                _isElectronicPayment = false;

                dataRecord.IsBankAccount = _isBank;
                dataRecord.IsElectronicPayment = _isElectronicPayment;
                dataRecord.BankAccountName = _bankAccountName;
                dataRecord.ElectronicPaymentBankAccount = _electronicPaymentName;
            }
        }

        /// <summary>
        /// Fills the freight tax code from the card only when the record has none, so a code that
        /// is already set is kept. A null card or missing buying details leaves it untouched.
        /// </summary>
        private void CheckAndDefaultFreightTaxCode(UISupplier card, UIPurchaseOrderReceiveItemEvent dataRecord)
        {
            if (dataRecord.FreightTaxCode == null && card != null && card.BuyingDetails != null)
                dataRecord.FreightTaxCode = card.BuyingDetails.FreightTaxCode;
        }

        /// <summary>
        /// Runs after an existing record loads. The base handling runs first so SelectedCard and
        /// the record are ready for the defaults below.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIPurchaseOrderReceiveItemEvent dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            var currentContainer = (IReceiveItemsContainer)Context.GetContainerObject();

            if (IsFreightLineRequired())
            {
                CheckAndDefaultFreightTaxCode(SelectedCard, dataRecord);
            }

            // Re-applies the supplier tax-code rule from SetDefaultValuesForCard to the loaded
            // record.
            if (SelectedCard.BuyingDetails.UseSupplierTaxCode)
                ((UIPurchaseOrder)DataRecord).SupplierTaxCode = SelectedCard.BuyingDetails.TaxCode;
            else
                ((UIPurchaseOrder)DataRecord).SupplierTaxCode = null;

            // Keeps the balance due as loaded so it can be compared after edits.
            OriginalBalanceDue = dataRecord.BalanceDue;

            SetSavedInfo(dataRecord.BusinessObject);
        }

        /// <summary>
        /// Passes the deleted record id to every receive-item line. The lines are cast to
        /// UIPurchaseOrderItemLine to reach ResetItemLineLocation.
        /// </summary>
        public override void ResetItemLineLocation(int deletedRecordId)
        {
            if (((UIPurchaseOrder)DataRecord).Lines.Count > 0)
                ((UIPurchaseOrder)DataRecord).Lines.OfType<UIPurchaseOrderReceiveItemEventLine>()
                    .ForEach(l => ((UIPurchaseOrderItemLine)l).ResetItemLineLocation(deletedRecordId));
        }

        public override decimal GetPurchaseAmount()
        {
            // Assumes Amount has a value.
            return ((UIPurchaseOrder)DataRecord).Amount.Value;
        }

        public override decimal GetPurchaseBalanceDue()
        {
            return ((UIPurchaseOrder)DataRecord).BalanceDue;
        }

        public override decimal GetPurchaseTaxTotal()
        {
            return ((UIPurchaseOrder)DataRecord).TaxTotal;
        }

        /// <summary>
        /// Uses the foreign-currency paid-to-date when the record has a foreign currency id,
        /// otherwise the local one. Any non-zero amount counts as a payment.
        /// </summary>
        public override bool HasPayments()
        {
            var payments = ((UIPurchaseOrder)DataRecord).ForeignCurrencyId.HasValue 
                ? ((UIPurchaseOrder)DataRecord).PaidToDateForeign 
                : ((UIPurchaseOrder)DataRecord).PaidToDate;
            return payments != decimal.Zero;
        }

        /// <summary>
        /// Hybrid means the record holds both item lines and non-item order lines. It is false when
        /// the company preference is off or no record is loaded.
        /// </summary>
        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout)
                {
                    return false;
                }

                var entPurchases = DataRecord;
                if (entPurchases == null)
                {
                    return false;
                }

                // Computed once from the first record checked; later calls return the cached value
                // even if the lines change.
                if (_isHybridLayout == null)
                {
                    var lines = entPurchases.GetLines();
                    _isHybridLayout = lines.Any(x => x is UIPurchaseOrderItemLine) && lines.Any(x => x is UIPurchaseOrderLine);
                }

                return _isHybridLayout.Value;
            }
        }

        private UIPurchaseOrderHeaderLine GetNewHeaderLine()
        {
            // New lines come from the purchase order service and are wrapped in UI models; the
            // ObjectService is cast to IPurchaseOrderService to reach these calls.
            return ConstructUIModel<IPurchaseOrderHeaderLine, UIPurchaseOrderHeaderLine>(((IPurchaseOrderService)ObjectService).GetNewHeaderLine());
        }

        private UIPurchaseOrderSubTotalLine GetNewSubTotalLine()
        {
            var subTotalLine =
                ConstructUIModel<IPurchaseOrderSubTotalLine, UIPurchaseOrderSubTotalLine>(((IPurchaseOrderService)ObjectService).GetNewSubTotalLine());
            // Subtotal lines get the default description "Subtotal".
            subTotalLine.DefaultDescription = "Subtotal";
            return subTotalLine;
        }

        private UIPurchaseOrderReceiveItemEventLine GetNewItemLine()
        {
            return ConstructUIModel<IPurchaseOrderItemLine, UIPurchaseOrderReceiveItemEventLine>(((IPurchaseOrderService)ObjectService).GetNewItemLine());
        }

        /// <summary>
        /// Inserts a new item line before the row whose business object matches the current row;
        /// any other kind of row appends the line at the end.
        /// </summary>
        public override void AddLine(object currentRow)
        {
            var newItemLine = GetNewItemLine();
            if (currentRow is UIPurchaseOrderReceiveItemEventLine)
            {
                var row = (UIPurchaseOrderReceiveItemEventLine)currentRow;
                // Example: if the current row sits at index 2, the new line goes in at 2 and the
                // current row moves to 3.
                var position = 0;
                var index = ((UIPurchaseOrder)DataRecord).Lines.Count;
                for (var i = 0; i <= index; i++)
                    if (((UIPurchaseOrder)DataRecord).Lines[i].BusinessObject == row.BusinessObject)
                    {
                        position = i;
                        break;
                    }

                ((UIPurchaseOrder)DataRecord).Lines.Insert(position, newItemLine);
            }
            else
            {
                ((UIPurchaseOrder)DataRecord).Lines.Add(newItemLine);
            }
        }

        /// <summary>
        /// Same positioning as AddLine, but for a header line.
        /// </summary>
        public override void AddHeaderLine(object currentRow)
        {
            var newHeaderLine = GetNewHeaderLine();
            if (currentRow is UIPurchaseOrderReceiveItemEventLine)
            {
                var row = (UIPurchaseOrderReceiveItemEventLine)currentRow;
                var position = 0;
                var index = ((UIPurchaseOrder)DataRecord).Lines.Count;
                for (var i = 0; i <= index; i++)
                    if (((UIPurchaseOrder)DataRecord).Lines[i].BusinessObject == row.BusinessObject)
                    {
                        position = i;
                        break;
                    }

                ((UIPurchaseOrder)DataRecord).Lines.Insert(position, newHeaderLine);
            }
            else
            {
                ((UIPurchaseOrder)DataRecord).Lines.Add(newHeaderLine);
            }
        }

        /// <summary>
        /// Same positioning as AddLine, but for a subtotal line.
        /// </summary>
        public override void AddSubTotalLine(object currentRow)
        {
            var newSubTotalLine = GetNewSubTotalLine();
            if (currentRow is UIPurchaseOrderReceiveItemEventLine)
            {
                var row = (UIPurchaseOrderReceiveItemEventLine)currentRow;
                var position = 0;
                var index = ((UIPurchaseOrder)DataRecord).Lines.Count;
                for (var i = 0; i <= index; i++)
                    if (((UIPurchaseOrder)DataRecord).Lines[i].BusinessObject == row.BusinessObject)
                    {
                        position = i;
                        break;
                    }

                ((UIPurchaseOrder)DataRecord).Lines.Insert(position, newSubTotalLine);
            }
            else
            {
                ((UIPurchaseOrder)DataRecord).Lines.Add(newSubTotalLine);
            }
        }

        public IPurchaseOrder ConvertedOrder
        {
            get { return _convertedOrder; }
        }

        /// <summary>
        /// Gets the purchase order from the receive-items container looked up by the entity id.
        /// </summary>
        public override IPurchaseOrder GetDataObject()
        {
            return Context.GetReceiveItemsContainerById(EntInfo.Id).PurchaseOrder;
        }

        /// <summary>
        /// Decides how the screen was opened. Once a conversion has happened, or when parameter 0
        /// is not an EnterPurchasesFormType, it returns NoAction; otherwise parameter 3 holds the
        /// action.
        /// </summary>
        private PurchaseRegisterLoadAction EntityInfo_GetPurchaseRegisterLoadAction()
        {
            if (_alreadyConverted)
            {
                return PurchaseRegisterLoadAction.NoAction;
            }
            if (!(EntInfo.GetParameterType(0) == typeof(EnterPurchasesFormType)))
            {
                return PurchaseRegisterLoadAction.NoAction;
            }
            return EntInfo.GetParameter<PurchaseRegisterLoadAction>(3);
        }

        /// <summary>
        /// For ReceiveOrderItems the reference is the order id in parameter 1 and the order object
        /// in parameter 4. Every other action gets id zero and no object.
        /// </summary>
        private IReceiveItemsResetParameters GetResetParameters(PurchaseRegisterLoadAction action)
        {
            var rp = new ReceiveItemsResetParameters();
            if (action == PurchaseRegisterLoadAction.ReceiveOrderItems)
            {
                rp.ReferenceId = EntInfo.GetParameter<int>(1);
                rp.ReferenceObject = EntInfo.GetBusinessObject<IPurchaseOrder>(4);
            }
            else
            {
                rp.ReferenceId = 0;
                rp.ReferenceObject = null;
            }
            return rp;
        }

        /// <summary>
        /// Resets the context container before asking for a new receive-items container built from
        /// these reset parameters.
        /// </summary>
        public override IPurchaseOrder GetNewItem()
        {
            Context.ResetContainer();

            var action = EntityInfo_GetPurchaseRegisterLoadAction();
            var resetParameters = GetResetParameters(action);
            var c = Context.GetCompositeObjectNewReceiveItemsContainer(resetParameters);
            // Throws when the container or its purchase order is missing, so callers never get a
            // null new item.
            if (c == null || c.PurchaseOrder == null)
                throw new HuxleyUIException(UIExceptionCode.NotSpecified);

            // Marks the controller as converted from a purchase order, not a quote. These flags,
            // along with _convertedOrder, drive the conversion paths in OnAfterDataRecordCreated.
            if (action == PurchaseRegisterLoadAction.ReceiveOrderItems)
            {
                _convertedOrder = c.PurchaseOrder;
                _alreadyConverted = true;
                _isConverted = true;
                _isConvertedFromQuote = false;
                _isConvertedFromPurchaseOrderToReceiveItem = true;
            }
            else
            {
                _isConverted = false;
            }

            return c.PurchaseOrder;
        }

        /// <summary>
        /// Makes a line of the given type and appends it. Any other line type returns null and adds
        /// nothing.
        /// </summary>
        public override IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType)
        {
            IUIEnterPurchasesLineBase newLine = null;
            if (lineType == EnterPurchasesLineTypes.Header)
                newLine = GetNewHeaderLine();
            if (lineType == EnterPurchasesLineTypes.SubTotal)
                newLine = GetNewSubTotalLine();
            if (lineType == EnterPurchasesLineTypes.Item)
                newLine = GetNewItemLine();

            if (newLine != null)
                ((UIPurchaseOrder)DataRecord).Lines.Add((UIPurchaseOrderLineBase)newLine);

            return newLine;
        }

        /// <summary>
        /// After a successful save, publishes an event with the record and card ids, then runs the
        /// base handling.
        /// </summary>
        protected override void SaveChangesOnAfterSaveSuccess()
        {
            var @event = new EnterReceiveItemsRecordedPublishEvent(DataRecord.Id, DataRecord.Card.Id);
            Publish(@event);
            base.SaveChangesOnAfterSaveSuccess();

            // The tax-inclusive flag is always kept for the next entry; the comment is kept only
            // when SetLastUsedParameters is on.
            LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            if (SetLastUsedParameters)
                LastUsedComment = DataRecord.Comment;
            // Only in add-new mode is the date kept and the entry reset, so an edited record stays
            // on screen.
            if (EntInfo.Mode == EditMode.AddNew)
            {
                if (SetLastUsedParameters)
                    LastUsedDateOccurred = DataRecord.DateOccurred.Date;
                ResetPurchaseEntry();
            }
        }

        /// <summary>
        /// Packs the record into the container before saving. It does nothing unless the form type
        /// is ReceiveItems and the container is an IReceiveItemsContainer.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.FormType != EnterPurchasesFormType.ReceiveItems)
                return;
            var c = container as IReceiveItemsContainer;
            if (c == null)
                return;

            // Reset parameters are rebuilt the same way as in GetNewItem; after a conversion they
            // come out empty because the load action is then NoAction.
            var action = EntityInfo_GetPurchaseRegisterLoadAction();
            var resetParameters = GetResetParameters(action);
            c.ResetParameters = resetParameters;

            // Fix the line numbers.
            if (DataRecord.Lines.Count > 0)
            {
                // Business object lines are renumbered from zero in list order; for example, three
                // lines become 0, 1 and 2.
                var lineCounter = 0;
                foreach (var itemLine in DataRecord.BusinessObject.Lines)
                    itemLine.LineNumber = lineCounter++;
            }

            c.PurchaseOrder = DataRecord.BusinessObject;
            c.SavePurchaseOrderReceiveItem = SavePurchaseOrderReceiveItem;
            c.IsTaxInclusive = DataRecord.IsTaxInclusive;
            c.ProductCode = ProductCode;
            c.CardName = DataRecord.Card != null ? DataRecord.Card.CardName : null;
            c.SelectedSupplier = SelectedCard != null ? SelectedCard.BusinessObject : null;
            c.ComplianceRegion = ComplianceRegion;
            c.PaidToday = DataRecord.PaidToday;
            c.PaidTodayForeign = DataRecord.PaidTodayForeign;
            c.IsBankAccount = _isBank;
            c.BankAccountId = _bankAccountId;
            c.ElectronicPaymentAccountId = _electronicPaymentAccountId;
            c.SpendMoney_AutoStatementText = Languages.SpendMoney_AutoStatementText;
            // The line containers are built after renumbering, so each one carries the new
            // LineNumber.
            c.PurchaseOrderReceiveItems = PreparePurchaseOrderReceiveItemLineContainer(DataRecord);

            // Local validation results are added only when the record implements
            // IUIValidatableLocal.
            var uiValidatableLocal = DataRecord as IUIValidatableLocal;
            if (uiValidatableLocal != null)
                results.AddRange(uiValidatableLocal.ValidationResultsLocal());
            // A save resets the container only when not reversing, not exiting on save and not
            // closing on record.
            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        /// <summary>
        /// Builds one container per receive-item line; header and subtotal lines are skipped.
        /// IsInventory is false when a line has no item.
        /// </summary>
        private List<PurchaseOrderReceiveItemLineContainer> PreparePurchaseOrderReceiveItemLineContainer(
            UIPurchaseOrderReceiveItemEvent purchaseOrder)
        {
            var lines = new List<PurchaseOrderReceiveItemLineContainer>();
            foreach (var itemLine in purchaseOrder.Lines.OfType<UIPurchaseOrderReceiveItemEventLine>())
                lines.Add(new PurchaseOrderReceiveItemLineContainer
                {
                    LineNumber = itemLine.LineNumber,
                    PercentDiscount = itemLine.PercentDiscount,
                    PurchaseOrderLine = itemLine.BusinessObject,
                    ReceiveUnitCount = itemLine.ReceiveUnitCount,
                    UnitCount = itemLine.UnitCount,
                    Quantity = itemLine.Quantity,
                    UnitAmount = itemLine.UnitAmount,
                    UnitAmountForeign = itemLine.UnitAmountForeign,
                    IsInventory = itemLine.Item != null && itemLine.Item.IsInventoried,
                    PurchaseOrderUnitCount = itemLine.PurchaseOrderUnitCount,
                    IsTaxExclusive = itemLine.IsTaxExclusive,
                    Amount = itemLine.Amount,
                    AmountForeign = itemLine.AmountForeign,
                    TaxCode = itemLine.TaxCode == null ? null : itemLine.TaxCode.BusinessObject
                });
            return lines;
        }

        /// <summary>
        /// Each of these properties creates a new service from the context on every access; none is
        /// cached.
        /// </summary>
        private IIntReceiveItemEventService ReceiveItemEventService =>
            Context.CreateService<IIntReceiveItemEventService>(false);

        private IInventoryTransactionService InventoryTransactionService =>
            Context.CreateService<IInventoryTransactionService>(false);

        private IPresentationPurchasesService PresentationPurchasesService =>
            Context.CreateService<IPresentationPurchasesService>(false);

        private IIntInventoryPoolService InventoryPoolService => Context.CreateService<IIntInventoryPoolService>(false);

        private IIntItemService ItemService => Context.CreateService<IIntItemService>(false);

        /// <summary>
        /// With nothing paid today the base recap is used. Otherwise a pay-bill event is built from
        /// the stored account choice with an empty memo and returned with the record and caption.
        /// </summary>
        public override object[] GetRecapParameters(string screenCaption)
        {
            if (DataRecord.PaidToday == decimal.Zero)
                return base.GetRecapParameters(screenCaption);

            var eventService = Context.CreateService<IPurchaseContainerService>(false);
            var payAmount = eventService.CreatePayBillEvent(_isBank, _bankAccountId, _electronicPaymentAccountId,
                DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, "", true);
            return new object[] {GetDataRecord(), screenCaption, payAmount};
        }

        /// <summary>
        /// Returns null when nothing is paid today.
        /// </summary>
        public override object[] GetConfirmChequeParameters()
        {
            if (DataRecord.PaidToday == decimal.Zero)
                return null;

            // The default memo is the card name, " for ", then the record's event id, or
            // EventIdRead if the record has no id yet.
            var memo = ((UIPurchaseOrder)DataRecord).Card.CardName + " for " +
                       (string.IsNullOrEmpty(DataRecord.BusinessObject.EventId) ? EventIdRead : DataRecord.BusinessObject.EventId);
            // A memo set in the supplier's buying details replaces the built memo.
            if (!string.IsNullOrEmpty(SelectedCard.BuyingDetails.Memo))
                memo = SelectedCard.BuyingDetails.Memo;

            var eventService = Context.CreateService<IPurchaseContainerService>(false);
            var payAmount = eventService.CreatePayBillEvent(_isBank, _bankAccountId, _electronicPaymentAccountId,
                DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, memo, true);
            return new object[] {((UIPurchaseOrder)DataRecord).Card, payAmount};
        }

        public bool SetLastUsedParameters
        {
            get { return _setLastUsedParameters; }
            set { _setLastUsedParameters = value; }
        }


        /// <summary>
        /// Reports whether saving would push any item and location below zero on hand, and puts the
        /// first such item number in args. Only lines with an item, a location and an inventoried
        /// item are checked.
        /// </summary>
        public bool WillCauseNegativeInventory(ref string args)
        {
            var lines = DataRecord.Lines.OfType<UIPurchaseOrderReceiveItemEventLine>().Where(
                l =>
                    l.Item != null &&
                    l.Location != null &&
                    l.Item.IsInventoried);

            var it = new List<IBuildOrBuySummary>();

            // For a saved record, its earlier inventory transactions are added back negated, so
            // the quantities it already recorded are not counted twice.
            if (!DataRecord.IsNew)
            {
                // add on inventory adjustments from a current purchase order
                var quantities = InventoryTransactionService
                    .GetTransactionsByEventId(
                        ReceiveItemEventService.GetReceiveItemIdByOrderId(DataRecord.Id))
                    .OrderBy(l => l.ItemId);

                quantities.ForEach(tran => it.Add(
                    PresentationPurchasesService.GetBuildOrBuySummary(
                        tran.ItemId,
                        InventoryPoolService.GetLocationIdByInventoryPoolId(tran.InventoryPoolId),
                        -1*(decimal)tran.Quantity)));
            }
            
            // add on the current lines
            lines.ForEach(l => it.Add(
                PresentationPurchasesService.GetBuildOrBuySummary(
                    l.Item.Id,
                    l.Location.Id,
                    l.Quantity)));

            // createUpdated inventory quantity based on inventory adjustments and current purchase order
            var updateInventory = from line in it
                group line by new {line.ItemId, line.LocationId}
                into g
                select new
                {
                    // Example: on hand 5, an earlier receipt of 8 gives -8, and a current line of
                    // 2 makes the sum -6. Since 5 - 6 = -1, the method returns true.
                    g.Key,
                    Value = g.Sum(line => line.Quantity)
                };

            // Stops at the first group that goes negative; groups are checked in grouping order.
            foreach (var e in updateInventory)
            {
                var quantityOnHand = InventoryPoolService.GetQuantityOnHandByItemAndLocation(e.Key.ItemId, e.Key.LocationId);
                var updatedQuantity = quantityOnHand + e.Value;
                if (updatedQuantity < 0)
                {                    
                    args = ItemService.GetItemNumberByItemId(e.Key.ItemId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Errors on the Item field if any line has a positive ReceiveUnitCount but no item.
        /// Otherwise it returns the two-argument result on ReceiveUnitCount, which callers treat as
        /// passing unless its Severity is Error.
        /// </summary>
        public UIValidationResult IsReceiveQuantityWithNoItem()
        {
            if (((UIPurchaseOrder)DataRecord).Lines.OfType<UIPurchaseOrderReceiveItemEventLine>()
                .Any(r => r.ReceiveUnitCount > decimal.Zero && r.Item == null))
                return new UIValidationResult(DataRecord, "Item",
                    Severity.Error, UIValidationCode.UIPOReceiveItemMustSpecificItem, null, UIViewType.EnterPurchaseQuote);
            return new UIValidationResult(DataRecord, "ReceiveUnitCount");
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure is returned: nothing marked to receive
        /// on a converted order, then quantity without an item, then the per-line rules.
        /// </summary>
        public UIValidationResult ValidateReceiveUnitCount()
        {
            var result = new UIValidationResult(DataRecord, "ReceiveUnitCount");

            var lines = ((UIPurchaseOrder)DataRecord).Lines.OfType<UIPurchaseOrderReceiveItemEventLine>();

            // When converting a purchase order, check that at least something has been marked for receiving
            if (((UIPurchaseOrder)DataRecord).ConvertedFromOrder != null && lines.Any())
            {
                // Only inventoried lines count for the nothing-to-receive check. A converted order
                // with no inventoried lines skips that check.
                var inventoryLines = lines.Where(l => l.Item.IsInventoried);
                if (inventoryLines.Any())
                {
                    if (!inventoryLines.Any(l => l.ReceiveUnitCount != decimal.Zero))
                        return new UIValidationResult(DataRecord, "ReceiveUnitCount",
                            Severity.Error, UIValidationCode.UIPOReceiveItemMustContainLineWithQuantity, null,
                            UIViewType.EnterPurchaseQuote);
                }
            }

            // Check if lines with quantity have item
            var noItemResult = IsReceiveQuantityWithNoItem();
            if (noItemResult.Severity == Severity.Error)
                return noItemResult;

            // run normal line validation
            foreach (var purchaseOrderLine in lines)
            {
                // On a new record, an outstanding count of zero means the order is fully received.
                // A quantity above a positive outstanding count is an error; for example, 12
                // against 10 outstanding fails.
                if (DataRecord.IsNew)
                {
                    if (purchaseOrderLine.PurchaseOrderUnitCount == decimal.Zero)
                        return new UIValidationResult(DataRecord, "ReceiveUnitCount",
                            Severity.Error, UIValidationCode.UIPOReceiveItemEntireOrderAlreadyReceived, null,
                            UIViewType.EnterPurchaseQuote);

                    if (purchaseOrderLine.PurchaseOrderUnitCount > decimal.Zero && purchaseOrderLine.Quantity > purchaseOrderLine.PurchaseOrderUnitCount)
                        return new UIValidationResult(DataRecord, "ReceiveUnitCount",
                            Severity.Error, UIValidationCode.UIPOReceiveItemReceiveMoreItems, null,
                            UIViewType.EnterPurchaseQuote);

                }
                else
                {
                    // On an existing record the same over-receipt only gives a warning.
                    if (purchaseOrderLine.Quantity > purchaseOrderLine.PurchaseOrderUnitCount)
                        return new UIValidationResult(DataRecord, "ReceiveUnitCount", Severity.Warning,
                            UIValidationCode.UIPOReceiveItemReceiveMoreItemsOnReversal, null, UIViewType.EnterPurchaseQuote);
                }

                // A negative quantity is an error for both new and existing records, and the item
                // number is passed as the message argument.
                if (purchaseOrderLine.Quantity < decimal.Zero)
                    return new UIValidationResult(DataRecord, "ReceiveUnitCount",
                        Severity.Error, UIValidationCode.UIPOReceiveItemCannotReceiveNegativeAmount,
                        new object[] {purchaseOrderLine.Item.ItemNumber}, UIViewType.EnterPurchaseQuote);
            }

            return result;
        }

        public bool HasNonInventoriedItem()
        {
            // True if any item line's item is not inventoried.
            return ((UIPurchaseOrder)DataRecord).Lines.OfType<UIPurchaseOrderItemLine>().Any(l => !l.Item.IsInventoried);
        }

        #region UI level IE handling of RF

        /// <summary>
        /// This controller always reports the ReceiveItem purchase status.
        /// </summary>
        public override FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.ReceiveItem;

        #endregion

        public override void LoadTemplateAsNewPurchase()
        {
            base.LoadTemplateAsNewPurchase();
            // After loading a template, the record's date is set to the client's current time.
            DataRecord.DateOccurred = DateUtility.NowForClient();
        }
    }
}
