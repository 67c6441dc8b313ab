/*
 * Builds the screen that settles a supplier debit, meaning an overpaid purchase, against that
 * supplier's open invoices and orders, recorded as a settle-purchase-return event. When a new
 * record is created it copies card, account and currency from the linked purchase and sets the
 * debit from that purchase's negative balance. If the user preference is on, it also spreads the
 * debit over invoices, oldest first. On save it can insert a finance-charge purchase and one
 * discount purchase per flagged line, or copy the same facts onto an IApplyToPurchaseContainer for
 * container processing. The linked purchase, services and default account ids are looked up lazily
 * and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases;

/// <summary>
/// Implements IPurchasesControllerPrint so the discount purchases saved by this screen, and fixed
/// status and layout values, can be handed to printing.
/// </summary>
public class ApplyToPurchaseController : BaseControllerEvent<IIntSettlePurchaseReturnEventService, ISettlePurchaseReturnEvent, UIEntityList<UISettlePurchaseReturnEvent, ISettlePurchaseReturnEvent>, UISettlePurchaseReturnEvent>, IPurchasesControllerPrint
{
	/// <summary>
	/// Null means not yet worked out. Once set, nothing in this class clears it.
	/// </summary>
	private bool? _isFinanciallyEditable;

	private IPurchaseEvent _linkedPurchase;

	private IPurchaseEventService _purchaseService;

	private IList<PurchasesControllerPrintHelper> _printDiscounts;

	/// <summary>
	/// Cached default account ids. Null means not looked up yet, but a default whose AccountId is
	/// null stays null and is looked up again on every call.
	/// </summary>
	private int? _tradeCreditorsId;

	private int? _depositsPaidAccountId;

	private int? _discountTakenAccountId;

	private int? _financeChargeId;

	/// <summary>
	/// Cached next event id. It is filled by EventIdRead or SetNewEventId.
	/// </summary>
	private string _lastEventIdRead;

	protected int _savedId;

	protected int _savedCardId;

	protected string _savedEventId;

	/// <summary>
	/// When the base context is not an IApplyToPurchaseContext, each access wraps it in a new
	/// ApplyToPurchaseContext, so the wrapper is not shared between calls.
	/// </summary>
	public IApplyToPurchaseContext Context => base.Context as IApplyToPurchaseContext ?? new ApplyToPurchaseContext(base.Context);

	public bool IsForeignPurchase => base.DataRecord.ForeignCurrencyId.HasValue;

	/// <summary>
	/// Kept in the session store and defaults to the client's today. It seeds DateOccurred on new
	/// records and is overwritten after each successful save.
	/// </summary>
	public DateTime LastUsedDateOccurred
	{
		get
		{
			return SessionStore.GetDateTime(StoreKeys.ApplyToPurchaseDate, DateUtility.TodayForClient());
		}
		set
		{
			SessionStore.SetDateTime(StoreKeys.ApplyToPurchaseDate, value);
		}
	}

	/// <summary>
	/// New records can never be reversed. When the company allows changeable transactions, only
	/// records that are not financially editable can be reversed; otherwise every saved record can.
	/// </summary>
	public bool CanReverse
	{
		get
		{
			if (!base.DataRecord.IsNew)
			{
				if (CompanyPreferences.ChangeableTransactions)
				{
					return !LocalIsFinanciallyEditable;
				}
				return true;
			}
			return false;
		}
	}

	protected bool LocalIsFinanciallyEditable
	{
		get
		{
			// The value is worked out once and cached.
			if (_isFinanciallyEditable.HasValue)
			{
				return _isFinanciallyEditable.Value;
			}
			if (base.IsDataRecordLoaded)
			{
				IApplyToPurchaseContainer containerObject = Context.GetContainerObject();
				// A value already stored on the container wins; the service is asked only when the
				// container has none.
				_isFinanciallyEditable = containerObject.IsFinanciallyEditable ?? ((IEventService<ISettlePurchaseReturnEvent>)base.ObjectService).IsFinanciallyEditable(DataRecord.BusinessObject);
			}
			else
			{
				// Caches false when no record is loaded, and that cached false is kept even if a
				// record is loaded afterwards.
				_isFinanciallyEditable = false;
			}
			return _isFinanciallyEditable.Value;
		}
	}

	/// <summary>
	/// Same rule as CanReverse, but keyed on a record being loaded rather than on IsNew, and it
	/// returns false when company preferences are missing.
	/// </summary>
	public bool TransactionsCantBeChanged
	{
		get
		{
			if (CompanyPreferences != null && base.IsDataRecordLoaded)
			{
				if (CompanyPreferences.ChangeableTransactions)
				{
					return !LocalIsFinanciallyEditable;
				}
				return true;
			}
			return false;
		}
	}

	public bool ShowSupplierInvoiceNumberInPayments
	{
		get
		{
			if (UserPreferences != null)
			{
				return UserPreferences.ShowSupplierInvoiceNumberInPayments;
			}
			return false;
		}
	}

	public bool ApplyPaymentsToOldestBill
	{
		get
		{
			if (UserPreferences != null)
			{
				return UserPreferences.ApplyPaymentsToOldestBill;
			}
			return false;
		}
	}

	/// <summary>
	/// True only when a DiscountsReceived default exists and has an account.
	/// GetDiscountTakenAccountId, by contrast, uses First and throws when the default is missing.
	/// </summary>
	public bool IsDiscountsLinkedAccountSet()
	{
		IUIDefaultAccount defaultAccount = base.Context.DefaultAccounts.FirstOrDefault((IUIDefaultAccount x) => x.SettingType == DefaultAccountSettingType.DiscountsReceived);
		if (defaultAccount != null)
		{
			return defaultAccount.AccountId.HasValue;
		}
		return false;
	}

	public bool IsFinanceChargesLinkedAccountSet()
	{
		IUIDefaultAccount defaultAccount = base.Context.DefaultAccounts.FirstOrDefault((IUIDefaultAccount x) => x.SettingType == DefaultAccountSettingType.FinanceChargesReceived);
		if (defaultAccount != null)
		{
			return defaultAccount.AccountId.HasValue;
		}
		return false;
	}

	/// <summary>
	/// Lookup order is the cache, then the container's linked purchase, then a fetch by the id
	/// passed as the first entity parameter.
	/// </summary>
	private IPurchaseEvent LinkedPurchase
	{
		get
		{
			if (_linkedPurchase != null)
			{
				return _linkedPurchase;
			}
			IApplyToPurchaseContainer containerObject = Context.GetContainerObject();
			if (containerObject != null)
			{
				_linkedPurchase = containerObject.LinkedPurchase;
			}
			// A container that exists but holds no linked purchase still falls through to the
			// fetch by id.
			return _linkedPurchase ?? (_linkedPurchase = this.GetPurchaseEventByID((int)((object[])base.EntInfo.Parameters)[0]));
		}
	}

	private IPurchaseEventService PurchaseService
	{
		get
		{
			return _purchaseService ?? (_purchaseService = Context.CreateService<IPurchaseEventService>(false));
		}
	}

	/// <summary>
	/// The same list that SetSavedInfo appends to, created on first use.
	/// </summary>
	public IList<PurchasesControllerPrintHelper> PrintDiscounts => _printDiscounts ?? (_printDiscounts = new List<PurchasesControllerPrintHelper>());

	protected override void OnAfterLoadReversal(UISettlePurchaseReturnEvent orginal)
	{
		base.OnAfterLoadReversal(orginal);
		// The reversal memo is filled from the original event's id and card name.
		base.DataRecord.Memo = string.Format(Languages.EnterPurchases_ReversalMemoText, orginal.EventId, orginal.Card.CardName);
	}

	/// <summary>
	/// Needs the linked purchase id in the entity parameters, and that purchase must be overpaid.
	/// Either failure throws ArgumentException before the record is touched.
	/// </summary>
	protected override void OnAfterDataRecordCreated(UISettlePurchaseReturnEvent dataRecord)
	{
		if (((object[])base.EntInfo.Parameters == null) || !((object[])base.EntInfo.Parameters).Any())
		{
			throw new ArgumentException("EntityInfo: P0->No PurchaseEvent id was passed in.");
		}
		IPurchaseEvent linkedPurchase = LinkedPurchase;
		IApplyToPurchaseContainer containerObject = Context.GetContainerObject();
		if (!linkedPurchase.IsOverpaid)
		{
			throw new ArgumentException("EntityInfo: P0->PurchaseEvent is not a debit.");
		}
		dataRecord.BusinessObject.CardId = linkedPurchase.CardId;
		dataRecord.BusinessObject.CategoryId = linkedPurchase.CategoryId;
		dataRecord.BusinessObject.AccountId = linkedPurchase.AccountId;
		dataRecord.LinkedPurchase = linkedPurchase;
		dataRecord.ForeignCurrencyId = linkedPurchase.ForeignCurrencyId;
		dataRecord.ForeignCurrencyCode = linkedPurchase.ForeignCurrencyCode;
		dataRecord.CurrencyExchangeRate = linkedPurchase.CurrencyExchangeRate;
		// Purchase id 0 marks the finance-charge line as a placeholder. SaveChangesPrePerformSave
		// later finds the first line with id 0 and writes the inserted finance-charge purchase id
		// into it.
		dataRecord.FinanceChargeLine = ((containerObject != null) ? containerObject.FinanceChargeLine : null) ?? base.ObjectService.GetNewPurchaseEventLine();
		dataRecord.FinanceChargeLine.AccountId = GetTradeCreditorsAccountId();
		dataRecord.FinanceChargeLine.PurchaseEventId = 0;
		dataRecord.Memo = $"{dataRecord.CardEntity.CardName}: Debit from {linkedPurchase.EventId}";
		dataRecord.DateOccurred = LastUsedDateOccurred;
		// Both debit helpers read DataRecord.LinkedPurchase, so they must run after it is set
		// above.
		dataRecord.DebitAmount = LinkedPurchaseDebitAmount();
		dataRecord.DebitAmountForeign = LinkedPurchaseDebitAmountForeign();
		// The debit is tracked in the payment's own currency, foreign when the payment is foreign.
		decimal remainingDebit = (dataRecord.IsForeignPayment ? dataRecord.DebitAmountForeign : dataRecord.DebitAmount);
		// Sorting by date is what makes automatic application reach the oldest invoice first.
		foreach (UISettlePurchaseReturnEventLineInput item in dataRecord.Lines.OfType<UISettlePurchaseReturnEventLineInput>().OrderBy((UISettlePurchaseReturnEventLineInput l) => l.Date))
		{
			if (item.LineType == PurchaseRegisterType.PurchaseInvoice)
			{
				item.InjectParentEvent(dataRecord);
				ISettlePurchaseReturnToPurchaseEventLine newPurchaseEventLine = base.ObjectService.GetNewPurchaseEventLine();
				if (ApplyPaymentsToOldestBill && remainingDebit > decimal.Zero)
				{
					decimal amountOwed = (dataRecord.IsForeignPayment ? item.TotalOwedForeign : item.TotalOwed);
					// Each invoice takes the smaller of what it owes and what is left. Example: a
					// debit of 500 against invoices owing 300 and then 400 applies 300, then 200,
					// and leaves 0, so later invoices get nothing.
					decimal amountApplied = ((amountOwed < remainingDebit) ? amountOwed : remainingDebit);
					if (dataRecord.IsForeignPayment)
					{
						item.AppliedAmountForeign = amountApplied;
					}
					else
					{
						item.AppliedAmount = amountApplied;
					}
					remainingDebit -= amountApplied;
				}
				// Invoice lines settle through trade creditors, while order lines below use the
				// deposits-paid account.
				newPurchaseEventLine.PurchaseEventId = item.PurchaseId;
				newPurchaseEventLine.AccountId = GetTradeCreditorsAccountId();
				item.InjectNewPurchaseLine(newPurchaseEventLine);
			}
			if (item.LineType == PurchaseRegisterType.PurchaseOrder)
			{
				item.InjectParentEvent(dataRecord);
				ISettlePurchaseReturnToPurchaseOrderLine newPurchaseOrderLine = base.ObjectService.GetNewPurchaseOrderLine();
				newPurchaseOrderLine.PurchaseOrderId = item.PurchaseId;
				newPurchaseOrderLine.AccountId = GetDepositsPaidAccountId();
				item.InjectNewPurchaseLine(newPurchaseOrderLine);
			}
			// The discount is reset on every input line, whatever its type.
			item.ResetDiscount();
		}
		base.OnAfterDataRecordCreated(dataRecord);
	}

	/// <summary>
	/// A container-built settle event is preferred. Otherwise the service builds one from the
	/// linked purchase, and the method throws when there is no linked purchase.
	/// </summary>
	public override ISettlePurchaseReturnEvent GetNewItem()
	{
		int id = (int)((object[])base.EntInfo.Parameters)[0];
		IApplyToPurchaseContainer containerContext = Context.GetNewApplyToPurchaseContainerObject(id);
		if (containerContext == null)
		{
			if (LinkedPurchase == null)
			{
				throw new HuxleyUIException(UIExceptionCode.NoObjectLoaded);
			}
			return base.ObjectService.GetNewItem(LinkedPurchase);
		}
		return containerContext.SettleEvent;
	}

	/// <summary>
	/// Returns null for a record with no id. Reversal mode looks the id up among reversal
	/// containers, and the method throws when no settle event is found.
	/// </summary>
	public override ISettlePurchaseReturnEvent GetDataObject()
	{
		if (base.EntInfo.Id == null)
		{
			return null;
		}
		IApplyToPurchaseContainer containerContext = (InReversalMode ? Context.GetReversalContainerObjectById(Convert.ToInt32(base.EntInfo.Id)) : Context.GetApplyToPurchaseContainerObjectById(Convert.ToInt32(base.EntInfo.Id)));
		if (containerContext == null || containerContext.SettleEvent == null)
		{
			throw new HuxleyUIException(UIExceptionCode.NoObjectLoaded);
		}
		return containerContext.SettleEvent;
	}

	protected override void OnAfterDataRecordLoaded(UISettlePurchaseReturnEvent dataRecord)
	{
		// Saved records take their debit from the stored amounts, and a missing foreign amount
		// becomes 0.
		dataRecord.DebitAmount = dataRecord.BusinessObject.Amount.Value;
		dataRecord.DebitAmountForeign = dataRecord.BusinessObject.AmountForeign ?? decimal.Zero;
	}

	/// <summary>
	/// Order matters here. The finance charge and the discounts are built first. The finance-charge
	/// purchase is then inserted so its id can replace the placeholder line, and each discount is
	/// inserted together with its own settlement.
	/// </summary>
	protected override void SaveChangesPrePerformSave(IUIObject uiObjectToSave, object extractedObject)
	{
		base.SaveChangesPrePerformSave(uiObjectToSave, extractedObject);
		IPurchaseEvent financeChargePurchase = null;
		if (!(uiObjectToSave is UISettlePurchaseReturnEvent uiSettlement))
		{
			return;
		}
		if (!(extractedObject is ISettlePurchaseReturnEvent settlePurchaseReturnEvent))
		{
			return;
		}
		// Only a new record with a non-zero finance charge creates one; CreateFinanceChargeEvent
		// repeats the same check.
		if (uiSettlement.IsNew && uiSettlement.FinanceCharge != decimal.Zero)
		{
			financeChargePurchase = CreateFinanceChargeEvent();
		}
		IEnumerable<UIApplyPurchaseDiscountHelper> discounts = CreateDiscounts();
		if (financeChargePurchase != null)
		{
			DataRecord.FinanceChargeLine.PurchaseEventId = 0;
			int id = ((IBusinessObjectService<IPurchaseEvent>)PurchaseService).InsertItem(financeChargePurchase).Id;
			// First throws InvalidOperationException when no line still has the placeholder id 0.
			settlePurchaseReturnEvent.Lines.OfType<ISettlePurchaseReturnToPurchaseEventLine>().First((ISettlePurchaseReturnToPurchaseEventLine x) => x.PurchaseEventId == 0).PurchaseEventId = id;
		}
		if (discounts == null || !discounts.Any())
		{
			return;
		}
		foreach (UIApplyPurchaseDiscountHelper item in discounts)
		{
			// Each discount purchase is saved for printing, and the settlement that applies it is
			// inserted through the settle service.
			IPurchaseEvent discountPurchase = ((IBusinessObjectService<IPurchaseEvent>)PurchaseService).InsertItem(item.GetDiscount());
			if (discountPurchase != null)
			{
				SetSavedInfo(discountPurchase);
			}
			((IBusinessObjectService<ISettlePurchaseReturnEvent>)ObjectService).InsertItem(item.GetSettledDiscount(discountPurchase));
		}
	}

	/// <summary>
	/// Only new entities are passed on to be saved.
	/// </summary>
	protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
	{
		return uiObjectsToSave.OfType<IUIEntity>().Where((IUIEntity x) => x.IsNew);
	}

	protected override void SaveChangesOnAfterSaveSuccess()
	{
		base.SaveChangesOnAfterSaveSuccess();
		LastUsedDateOccurred = base.DataRecord.DateOccurred.Date;
	}

	/// <summary>
	/// After container processing, the discount purchases reported on the context are added to the
	/// print list.
	/// </summary>
	protected override void OnProcessContainerSuccess()
	{
		base.OnProcessContainerSuccess();
		if (Context.DiscountPrintList == null || Context.DiscountPrintList.Count == 0)
		{
			return;
		}
		foreach (IPurchaseEvent discountPrint in Context.DiscountPrintList)
		{
			SetSavedInfo(discountPrint);
		}
	}

	/// <summary>
	/// Fills the container only once, since a container that already holds a settle event is left
	/// alone. It is filled only when the record can be saved, and the record's local validation
	/// results are appended.
	/// </summary>
	protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
	{
		base.SetContainerWithObjectsToProcess(container, results);
		if (!(container is IApplyToPurchaseContainer applyToPurchaseContainer))
		{
			return;
		}
		if (applyToPurchaseContainer.SettleEvent != null)
		{
			return;
		}
		if (((UIObject)DataRecord).CanPerformSave)
		{
			applyToPurchaseContainer.SettleEvent = DataRecord.BusinessObject;
			// The finance-charge step runs first because PopulateDiscountReqInfo sets header
			// fields only when this step did not.
			PopulateFinanceChargeEventReqInfo(applyToPurchaseContainer);
			PopulateDiscountReqInfo(applyToPurchaseContainer);
			IUIValidatableLocal dataRecord = DataRecord;
			results.AddRange(dataRecord.ValidationResultsLocal());
		}
	}

	/// <summary>
	/// Valid range is above zero up to the full debit. Example: with a debit of 150, 150 passes,
	/// while 0 and 150.01 fail.
	/// </summary>
	public bool IsValidRefundAmount(decimal amount)
	{
		return amount > decimal.Zero && amount <= LinkedPurchaseDebitAmount();
	}

	public bool IsValidRefundAmountForeign(decimal amount)
	{
		return amount > decimal.Zero && amount <= LinkedPurchaseDebitAmountForeign();
	}

	/// <summary>
	/// The debit is the negated outstanding balance. Example: amount -200, tax -20 and paid 0 give
	/// -(-220) = 220. It reads DataRecord.LinkedPurchase, not the cached LinkedPurchase property.
	/// </summary>
	private decimal LinkedPurchaseDebitAmount()
	{
		IPurchaseEvent linkedPurchase = DataRecord.LinkedPurchase;
		return -(linkedPurchase.Amount.Value + linkedPurchase.EffectiveTaxAmount.Value - linkedPurchase.PaidToDate.Value);
	}

	private decimal LinkedPurchaseDebitAmountForeign()
	{
		IPurchaseEvent linkedPurchase = DataRecord.LinkedPurchase;
		// A missing foreign amount counts as 0.
		return -((linkedPurchase.AmountForeign ?? decimal.Zero) + linkedPurchase.EffectiveTaxAmountForeign - linkedPurchase.PaidToDateForeign);
	}

	/// <summary>
	/// First throws when no TradeCreditors default exists. Unlike the getters below, this one
	/// returns null rather than -1 when the account is unset.
	/// </summary>
	public int? GetTradeCreditorsAccountId()
	{
		if (!_tradeCreditorsId.HasValue)
		{
			int? accountId = base.Context.DefaultAccounts.First((IUIDefaultAccount a) => a.SettingType == DefaultAccountSettingType.TradeCreditors).AccountId;
			_tradeCreditorsId = accountId;
		}
		return _tradeCreditorsId;
	}

	public int GetDepositsPaidAccountId()
	{
		if (!_depositsPaidAccountId.HasValue)
		{
			int? accountId = base.Context.DefaultAccounts.First((IUIDefaultAccount a) => a.SettingType == DefaultAccountSettingType.DepositsPaid).AccountId;
			_depositsPaidAccountId = accountId;
		}
		// Returns -1 when the default has no account.
		return _depositsPaidAccountId ?? (-1);
	}

	public int GetDiscountTakenAccountId()
	{
		if (!_discountTakenAccountId.HasValue)
		{
			int? accountId = base.Context.DefaultAccounts.First((IUIDefaultAccount a) => a.SettingType == DefaultAccountSettingType.DiscountsReceived).AccountId;
			_discountTakenAccountId = accountId;
		}
		return _discountTakenAccountId ?? (-1);
	}

	public int GetFinanceChargeAccountId()
	{
		if (!_financeChargeId.HasValue)
		{
			int? accountId = base.Context.DefaultAccounts.First((IUIDefaultAccount a) => a.SettingType == DefaultAccountSettingType.FinanceChargesReceived).AccountId;
			_financeChargeId = accountId;
		}
		return _financeChargeId ?? (-1);
	}

	/// <summary>
	/// Returns null unless the record is new and carries a finance charge. The purchase gets one
	/// line on the finance-charges account, with a foreign amount only for foreign payments.
	/// </summary>
	public IPurchaseEvent CreateFinanceChargeEvent()
	{
		if (DataRecord == null || !DataRecord.IsNew || DataRecord.FinanceCharge == decimal.Zero)
		{
			return null;
		}
		IPurchaseEvent newItem = ((IBusinessObjectService<IPurchaseEvent>)PurchaseService).GetNewItem();
		newItem.DateOccurred = DataRecord.DateOccurred.Date;
		newItem.AccountId = GetTradeCreditorsAccountId();
		newItem.Memo = $"Finance Charge: {DataRecord.Card.CardName}";
		newItem.CategoryId = DataRecord.BusinessObject.CategoryId;
		newItem.CardId = DataRecord.Card.Id;
		newItem.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject(27));
		newItem.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
		IPurchaseEventLine newLine = PurchaseService.GetNewLine();
		newLine.Amount.Value = DataRecord.FinanceCharge;
		newLine.AmountForeign = (DataRecord.IsForeignPayment ? new decimal?(DataRecord.FinanceChargeForeign) : new decimal?());
		newLine.AccountId = GetFinanceChargeAccountId();
		newItem.Lines.Add(newLine);
		return newItem;
	}

	/// <summary>
	/// Copies the same facts CreateFinanceChargeEvent uses onto the container so the charge can be
	/// built there. Otherwise it clears the required flag.
	/// </summary>
	protected void PopulateFinanceChargeEventReqInfo(IApplyToPurchaseContainer container)
	{
		if (DataRecord != null && DataRecord.IsNew && DataRecord.FinanceCharge != decimal.Zero && container != null)
		{
			container.isFinanceChargeRequired = true;
			container.DateOccured = DataRecord.DateOccurred.Date;
			container.AccountId = GetTradeCreditorsAccountId();
			container.CardName = DataRecord.Card.CardName;
			container.CardId = DataRecord.Card.Id;
			container.Memo = $"Finance Charge; {DataRecord.Card.CardName}";
			container.CategoryId = DataRecord.BusinessObject.CategoryId;
			container.CreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen, new PropertyObject(27));
			container.IsTaxInclusiveOnScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
			container.LineAmount = DataRecord.FinanceCharge;
			container.LineAmountForeign = (DataRecord.IsForeignPayment ? new decimal?(DataRecord.FinanceChargeForeign) : new decimal?());
			container.LineAccountId = GetFinanceChargeAccountId();
		}
		else if (container != null)
		{
			container.isFinanceChargeRequired = false;
		}
	}

	/// <summary>
	/// Builds one discount helper per line that needs a discount. The discount is made from the
	/// line's invoice or order, and nothing is inserted here.
	/// </summary>
	public IEnumerable<UIApplyPurchaseDiscountHelper> CreateDiscounts()
	{
		string cardName = DataRecord.CardEntity.CardName;
		IList<UIApplyPurchaseDiscountHelper> list = new List<UIApplyPurchaseDiscountHelper>();
		// Only lines flagged as needing a discount produce one. A line of any other type leaves
		// discount null and is skipped.
		foreach (IUISourcePurchaseObjectDiscountLine item in DataRecord.Lines.OfType<IUISourcePurchaseObjectDiscountLine>().Where((IUISourcePurchaseObjectDiscountLine x) => x.DiscountRequired))
		{
			IPurchaseEvent discount = null;
			string invoiceNumber = "";
			if (item.LineType == PurchaseRegisterType.PurchaseInvoice)
			{
				// PurchaseObject must be a UIPurchaseEvent for invoice lines (and a
				// UIPurchaseOrder for order lines), otherwise the cast throws.
				IPurchaseEvent businessObject = ((UIPurchaseEvent)item.PurchaseObject).BusinessObject;
				discount = PurchaseService.GetNewDiscount(businessObject, item.DiscountTaken);
				invoiceNumber = businessObject.EventId;
			}
			if (item.LineType == PurchaseRegisterType.PurchaseOrder)
			{
				IPurchaseOrder purchaseOrder = ((UIPurchaseOrder)item.PurchaseObject).BusinessObject;
				discount = PurchaseService.GetNewDiscount(purchaseOrder, item.DiscountTaken);
				invoiceNumber = purchaseOrder.EventId;
			}
			if (discount == null)
			{
				continue;
			}
			// When the source has no event id, the auto-increment label is used in the memo
			// instead.
			if (string.IsNullOrEmpty(invoiceNumber))
			{
				invoiceNumber = Languages.Enum_Transactions_AutoIncrement;
			}
			discount.Memo = $"{cardName}: Discounts on {invoiceNumber}";
			discount.DateOccurred = DataRecord.DateOccurred.Date;
			discount.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject(27));
			discount.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
			// The helper gets the source object's id and a flag telling whether it came from an
			// order.
			UIApplyPurchaseDiscountHelper discountHelper = new UIApplyPurchaseDiscountHelper(discount, item.PurchaseObject.Id, item.LineType == PurchaseRegisterType.PurchaseOrder);
			((UIObject)discountHelper).SetContext(Context);
			discountHelper.InitHelper(DataRecord.Card.CardName);
			list.Add(discountHelper);
		}
		return list;
	}

	/// <summary>
	/// Does nothing without a card. A DiscountList that already exists is cleared, so entries from
	/// an earlier pass do not carry over.
	/// </summary>
	protected void PopulateDiscountReqInfo(IApplyToPurchaseContainer container)
	{
		if (DataRecord.Card == null)
		{
			return;
		}
		if (container.DiscountList == null)
		{
			container.DiscountList = new Dictionary<int, KeyValuePair<decimal, PurchaseRegisterType>>();
		}
		else
		{
			container.DiscountList.Clear();
		}
		// These header fields are set here only when the finance-charge step did not already set
		// them.
		if (container.CreatedByScreen.Key != EventPropertyKeys.CreatedByScreen)
		{
			container.CreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen, new PropertyObject(27));
			container.IsTaxInclusiveOnScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
			container.CardName = DataRecord.Card.CardName;
			container.DateOccured = DataRecord.DateOccurred.Date;
		}
		container.DiscountCreatedByScreen = new KeyValuePair<string, PropertyObject>(EventPropertyKeys.CreatedByScreen, new PropertyObject(33));
		container.TransactionsAutoIncrement = Languages.Enum_Transactions_AutoIncrement;
		foreach (IUISourcePurchaseObjectDiscountLine item in DataRecord.Lines.OfType<IUISourcePurchaseObjectDiscountLine>().Where((IUISourcePurchaseObjectDiscountLine x) => x.DiscountRequired))
		{
			int purchaseId = ((UISettlePurchaseReturnEventLineInput)item).PurchaseId;
			KeyValuePair<decimal, PurchaseRegisterType> value = new KeyValuePair<decimal, PurchaseRegisterType>(item.DiscountTaken, item.LineType);
			// Dictionary.Add throws ArgumentException if two flagged lines share a purchase id.
			container.DiscountList.Add(purchaseId, value);
		}
	}

	/// <summary>
	/// Null before a record is loaded. It comes from the container, or from the service when the
	/// record has an account. If neither applies it stays null and is tried again on the next read.
	/// </summary>
	public string EventIdRead
	{
		get
		{
			if (_lastEventIdRead != null)
			{
				return _lastEventIdRead;
			}
			if (!base.IsDataRecordLoaded)
			{
				return _lastEventIdRead;
			}
			IApplyToPurchaseContainer containerObject = Context.GetContainerObject();
			if (containerObject != null)
			{
				_lastEventIdRead = containerObject.NextEventId;
			}
			else if (DataRecord.Account != null)
			{
				_lastEventIdRead = base.ObjectService.GetNextEventId();
			}
			return _lastEventIdRead;
		}
	}

	/// <summary>
	/// Refreshes the cached event id; nothing happens without a record and an account.
	/// </summary>
	public void SetNewEventId(UISettlePurchaseReturnEvent dataRecord)
	{
		if (dataRecord == null || dataRecord.Account == null)
		{
			return;
		}
		IApplyToPurchaseContainer containerObject = Context.GetContainerObject();
		_lastEventIdRead = ((containerObject != null) ? containerObject.NextEventId : base.ObjectService.GetNextEventId());
	}

	public int SavedId => _savedId;

	public Guid SavedUid => DataRecord.BusinessObject.UID.GetValueOrDefault();

	public int SavedCardId => _savedCardId;

	public string SavedEventId => _savedEventId;

	public LayoutType SavedLayoutType => LayoutType.Service;

	/// <summary>
	/// Applies the document action to the single given purchase.
	/// </summary>
	public void SetDocumentAction(DocumentAction documentAction, int purchaseId)
	{
		PurchaseService?.UpdateDocumentAction(new int[1] { purchaseId }, documentAction);
	}

	public FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.Paid;

	public string SupplierFormName => string.Empty;

	/// <summary>
	/// A blank code counts as local. string.Equals compares ordinally, so a code that differs only
	/// in case counts as foreign.
	/// </summary>
	public bool IsForeignCurrency(string currencyCode)
	{
		string localCurrencyCode = base.Context.CompanySettings.LocalCurrencyFormat.CurrencyCode;
		if (!string.IsNullOrWhiteSpace(currencyCode))
		{
			return !string.Equals(currencyCode, localCurrencyCode);
		}
		return false;
	}

	/// <summary>
	/// Records the inserted purchase's id, card id (0 when it has none) and event id for printing.
	/// </summary>
	private void SetSavedInfo(IPurchaseEvent insertedPurchase)
	{
		if (_printDiscounts == null)
		{
			_printDiscounts = new List<PurchasesControllerPrintHelper>();
		}
		PurchasesControllerPrintHelper item = new PurchasesControllerPrintHelper
		{
			SavedId = insertedPurchase.Id,
			SavedCardId = ((!insertedPurchase.CardId.HasValue) ? 0 : insertedPurchase.CardId.Value),
			SavedEventId = insertedPurchase.EventId
		};
		_printDiscounts.Add(item);
	}
}
