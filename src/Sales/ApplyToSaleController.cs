/*
 * Applies a customer's credit, held as an overpaid sale, against that customer's open sales and
 * orders. When a record is created, the linked sale's id is read from the first entity parameter,
 * and card, category, account and currency are copied from that sale. Each register line then gets
 * a settlement line, and the credit can be spread across the lines from the oldest first. On save,
 * the container is filled with the settlement event, an optional finance-charge sale and pairs of
 * discount sale and settlement. Default account ids are cached per controller, while the session
 * store keeps the last date and account across records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Localization;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public class ApplyToSaleController : BaseControllerEvent<IIntSettleSaleReturnEventService, ISettleSaleReturnEvent, UIEntityList<UISettleSaleReturnEvent, ISettleSaleReturnEvent>, UISettleSaleReturnEvent>
	{
		/// <summary>
		/// Loaded lazily through LinkedSale and cleared in OnAfterControllerReinitialized, so each
		/// new record loads its own sale.
		/// </summary>
		private ISaleEvent _linkedSale;
		private ISaleEventService _saleService;
		/// <summary>
		/// Nullable caches of default account ids, where null means not looked up yet. A default
		/// whose AccountId is null stays null and is looked up again on every call.
		/// </summary>
		private int? _tradeDebitorsId;
		private int? _depositsCollectedAccountId;
		private int? _discountGivenAccountId;
		private int? _financeChargeId;
		/// <summary>
		/// Cached next event id, reset to null for a new or reversed record so that EventIdRead
		/// fetches a fresh one.
		/// </summary>
		private string _lastEventIdRead; 
        public DateTime LastUsedDateOccurred
        {
            // Falls back to the client's today when nothing is stored. OnProcessContainerSuccess
            // stores the saved date, so the next new record reuses it.
            get { return SessionStore.GetDateTime(StoreKeys.LastDateOccurred, DateUtility.TodayForClient()); }
            set { SessionStore.SetDateTime(StoreKeys.LastDateOccurred, value); }
        }

        public int? LastUsedAccountId
        {
            get { return SessionStore.GetInt(StoreKeys.LastAccountUsed); }
            set
            {
                // Null removes the key rather than storing an empty value, so the getter then
                // returns no value.
                if (value.HasValue)
                {
                    SessionStore.SetInt(StoreKeys.LastAccountUsed, value.Value);
                }
                else
                {
                    SessionStore.ClearKey(StoreKeys.LastAccountUsed);
                }
            }
        }

        public bool CanReverse
        {
            get
            {
                return 
                    // Cannot reverse un-saved transaction
                    !DataRecord.IsNew &&
                    // Cannot reverse changeable transaction if it is a financially editable transaction
                    (CompanyPreferences.ChangeableTransactions ? !ObjectService.IsFinanciallyEditable(DataRecord.BusinessObject) : true);
            }
        }

		public bool ShowCustomerPurchaseNumber
		{
			get
			{
				return UserPreferences != null && UserPreferences.ShowCustomerPurchaseNumber;
			}
		}

        public bool ApplyCustomerPaymentsToOldestInvoice
        {
            get
            {
                return UserPreferences != null && UserPreferences.ApplyCustomerPaymentsToOldestInvoice;
            }
        }

	    public bool IsDiscountsLinkedAccountSet()
	    {
            // True if any default account of this setting type has an account assigned.
            return Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.DiscountGiven && x.AccountId.HasValue) != null;
	    }

	    public bool IsFinanceChargesLinkedAccountSet()
	    {
	        return Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.FinanceCharges && x.AccountId.HasValue) != null;
	    }

		private ISaleEvent LinkedSale
		{
			get
			{
				// Casts the first entity parameter to int and loads that sale once.
				// OnAfterDataRecordCreated checks that parameters exist before its first use here.
				return _linkedSale ?? (_linkedSale = this.GetSaleEventByID((int)EntInfo.Parameters[0])); 
			}
		}

		private ISaleEventService SaleService
		{
			get
			{
				return _saleService ?? (_saleService = Context.CreateService<ISaleEventService>(false));
			}
		}

		public int GetTradeDebitorsAccountId()
		{
			if(_tradeDebitorsId == null)
			{
				// First throws when no TradeDebtors default exists. A default without an account
				// yields 0 here, while the other lookups yield -1.
				_tradeDebitorsId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.TradeDebtors).AccountId;
			}
			return _tradeDebitorsId.GetValueOrDefault();
		}

		public int GetDepositsCollectedAccountId()
		{
			if (_depositsCollectedAccountId == null)
			{
				_depositsCollectedAccountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.CollectedDeposits)
					.AccountId;
			}
			// Returns -1 when the collected-deposits default has no account.
			return _depositsCollectedAccountId.GetValueOrDefault(-1);
		}

		public int GetDiscountGivenAccountId()
		{
			if (_discountGivenAccountId == null)
			{
				_discountGivenAccountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.DiscountGiven)
					.AccountId;
			}
			return _discountGivenAccountId.GetValueOrDefault(-1);
		}

        public int GetFinanceChargeAccountId()
        {
            if (_financeChargeId == null)
            {
                _financeChargeId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.FinanceCharges)
                    .AccountId;
            }
            return _financeChargeId.GetValueOrDefault(-1);
        }

		protected override void OnAfterLoadReversal(UISettleSaleReturnEvent orginal)
		{
			// The reversal memo uses the original's event id and card name. The cached event id is
			// cleared so that a new one is read.
			base.OnAfterLoadReversal(orginal);
			DataRecord.Memo = String.Format(Languages.Event_ReversalMemoText, orginal.EventId, orginal.Card.CardName);
			_lastEventIdRead = null;
		}

		protected override void OnAfterDataRecordCreated(UISettleSaleReturnEvent dataRecord)
		{
			// Precondition: the sale id must arrive as parameter 0.
			if (EntInfo.Parameters == null || !EntInfo.Parameters.Any())
				throw new ArgumentException("EntityInfo: P0->No SaleEvent id was passed in.");

		    _lastEventIdRead = null;

			var linkedSale = LinkedSale;

			// Only an overpaid sale carries credit that can be applied.
			if (!linkedSale.IsOverpaid)
				throw new ArgumentException("EntityInfo: P0->SaleEvent is not a credit.");

			dataRecord.BusinessObject.CardId = linkedSale.CardId;
			dataRecord.BusinessObject.CategoryId = linkedSale.CategoryId;
			dataRecord.BusinessObject.AccountId = linkedSale.AccountId;
			dataRecord.ForeignCurrencyId = linkedSale.ForeignCurrencyId;
			dataRecord.ForeignCurrencyCode = linkedSale.ForeignCurrencyCode;
			dataRecord.CurrencyExchangeRate = linkedSale.CurrencyExchangeRate;
			dataRecord.LinkedSale = linkedSale;

		    // The finance charge line posts against trade debtors.
		    dataRecord.FinanceChargeLine = ObjectService.GetNewSaleEventLine();
			dataRecord.FinanceChargeLine.AccountId = GetTradeDebitorsAccountId();

			dataRecord.Memo = string.Format("{0}: Credit from {1}", dataRecord.Card.CardName, linkedSale.EventId);
		    dataRecord.DateOccurred = LastUsedDateOccurred;

			// Only the amount in the record's own currency is filled in, and the other stays as
			// created.
			if (dataRecord.IsForeign)
			{
				dataRecord.CreditAmountForeign = LinkedSaleCreditAmountForeign();
			}
			else
			{
				dataRecord.CreditAmount = LinkedSaleCreditAmount();
			}

			// Order from oldest to newest
			var orderedItems = dataRecord.Lines
				.OfType<UISettleSaleReturnEventLineInput>()
				.OrderBy(l => l.Date);

		    // Running balances of unapplied credit, used only when credit is applied to the oldest
		    // invoice first.
		    bool isForeign = dataRecord.IsForeign;
		    decimal remainingLocalCredit = dataRecord.CreditAmount;
		    decimal remainingForeignCredit = dataRecord.CreditAmountForeign;

			foreach (var line in orderedItems)
			{
				if (line.LineType == SaleRegisterType.SaleEvent)
				{
					line.InjectParentEvent(dataRecord);
				    ISettleSaleReturnToSaleEventLine newLine = ObjectService.GetNewSaleEventLine();

					if (ApplyCustomerPaymentsToOldestInvoice)
					{
						// Example: with a credit of 100 and lines due 60 then 70, oldest first,
						// the first line gets 60 and the second 40, leaving 0, so later lines get
						// nothing. When the preference is off, no applied amounts are set here.
						decimal amountCanBeApplied = isForeign ? remainingForeignCredit : remainingLocalCredit;
						if (amountCanBeApplied > decimal.Zero)
						{
							if (isForeign)
							{
								decimal amountApplied = (line.TotalDueForeign < remainingForeignCredit) ? line.TotalDueForeign : remainingForeignCredit;
								line.AppliedAmountForeign = amountApplied;
								remainingForeignCredit -= amountApplied;
							}
							else
							{
								decimal amountApplied = (line.TotalDue < remainingLocalCredit) ? line.TotalDue : remainingLocalCredit;
								line.AppliedAmount = amountApplied;
								remainingLocalCredit -= amountApplied;
							}
						}
					}
					// Every sale line is settled against trade debtors, and every order line
					// further down against collected deposits.
					newLine.SaleEventId = line.SaleId;
					newLine.AccountId = GetTradeDebitorsAccountId();
					line.InjectNewSaleLine(newLine);
				}
                if (line.LineType == SaleRegisterType.Order)
				{
					line.InjectParentEvent(dataRecord);
					ISettleSaleReturnToSaleOrderLine newLine = ObjectService.GetNewSaleOrderLine();
					newLine.SaleOrderId = line.SaleId;
					newLine.AccountId = GetDepositsCollectedAccountId();
					line.InjectNewSaleLine(newLine);
				}

				// Discounts are reset on every line, whatever its type.
				line.ResetDiscount();
			}

			base.OnAfterDataRecordCreated(dataRecord);
		}

		public override ISettleSaleReturnEvent GetNewItem()
		{
			// Without a linked sale no new settlement can be built, so a generic UI error is
			// raised.
			if (LinkedSale == null) throw new HuxleyUIException(UIExceptionCode.Unknown_Error);
			return ObjectService.GetNewItem(LinkedSale);
		}

		protected override void OnAfterDataRecordLoaded(UISettleSaleReturnEvent dataRecord)
		{
			if (dataRecord.IsForeign)
			{
				// A null foreign amount reads as 0, but the local Amount must have a value.
				dataRecord.CreditAmountForeign = dataRecord.BusinessObject.AmountForeign.GetValueOrDefault();
			}
			else
			{
				dataRecord.CreditAmount = dataRecord.BusinessObject.Amount.Value;
			}

		}

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			// Any other container type is left with only the base class's objects.
			var appCont = container as IApplyToSaleContainer;
			if (appCont == null)
				return; // Something nasty has happened, do not deal with it here

			// Nothing is added unless the record can be saved. The finance charge is added only
			// for a new record with a nonzero charge.
			if (DataRecord.CanPerformSave)
			{
				appCont.SettleSaleReturnEvent = DataRecord.BusinessObject;
				if (DataRecord.IsNew && DataRecord.FinanceCharge != decimal.Zero)
				{
					appCont.FinanceCharge = CreateFinanceChargeEvent();
				}
				IEnumerable<UIApplySaleDiscountHelper> discounts = CreateDiscounts();
				if (discounts != null && discounts.Any())
				{
					// Keyed by each new discount sale, with the settlement event that helper
					// produces for it.
					appCont.Discounts = new Dictionary<ISaleEvent, ISettleSaleReturnEvent>();
					foreach (UIApplySaleDiscountHelper discount in discounts)
					{
						ISaleEvent newDiscount = discount.GetDiscount();
						ISettleSaleReturnEvent newSettleEvent = discount.GetSettledDiscount(newDiscount);
						appCont.Discounts.Add(newDiscount, newSettleEvent);
					}
				}
				// Local validation results are appended so the caller sees them alongside the
				// container's.
				var validatable = DataRecord as IUIValidatableLocal;
				if (validatable != null)
					results.AddRange(validatable.ValidationResultsLocal());
			}
		}

		protected override void OnProcessContainerSuccess()
		{
			base.OnProcessContainerSuccess();

			DataRecord.ResetIsDirty();

			// Only the date part is kept, for the next record's default date.
			LastUsedDateOccurred = DataRecord.DateOccurred.Date;
		}

		protected override void OnAfterControllerReinitialized()
		{
			// Cleared before the base reinitialises, so the next record reloads its linked sale.
			_linkedSale = null;
			base.OnAfterControllerReinitialized();
		}

		public bool IsValidRefundAmount(decimal amount)
		{
			// Valid range is (0, available credit], with the bound recomputed from the linked sale
			// on every call.
			return amount > decimal.Zero &&
				   amount <= LinkedSaleCreditAmount();
		}

		public bool IsValidRefundAmountForeign(decimal amountForeign)
		{
			return amountForeign > decimal.Zero &&
				   amountForeign <= LinkedSaleCreditAmountForeign();
		}

		private decimal LinkedSaleCreditAmount()
		{
			if (DataRecord.LinkedSale == null)
				return decimal.Zero;

			// Credit is the negated outstanding balance. Example: amount 100, tax 10, paid 150
			// gives -(100 + 10 - 150) = 40.
			return -(DataRecord.LinkedSale.Amount.Value +
				DataRecord.LinkedSale.EffectiveTaxAmount.Value -
				DataRecord.LinkedSale.PaidToDate.Value);
		}

		private decimal LinkedSaleCreditAmountForeign()
		{
			if (DataRecord.LinkedSale == null)
				return decimal.Zero;

			// Same formula in foreign currency, with a missing AmountForeign treated as 0.
			return -(DataRecord.LinkedSale.AmountForeign.GetValueOrDefault() +
				DataRecord.LinkedSale.EffectiveTaxAmountForeign -
				DataRecord.LinkedSale.PaidToDateForeign);
		}

		public ISaleEvent CreateFinanceChargeEvent()
		{
			ISaleEvent financeChargeSaleEvent = null;
			// Returns null unless the record is new and has a nonzero finance charge, the same
			// test the save path applies.
			if (DataRecord != null && DataRecord.IsNew && DataRecord.FinanceCharge != decimal.Zero)
			{
				financeChargeSaleEvent = SaleService.GetNewItem();
				financeChargeSaleEvent.DateOccurred = DataRecord.DateOccurred.Date;
				financeChargeSaleEvent.AccountId = GetTradeDebitorsAccountId();
				financeChargeSaleEvent.Memo = string.Format("Finance Charge: {0}", DataRecord.Card.CardName);
				financeChargeSaleEvent.CategoryId = DataRecord.BusinessObject.CategoryId;
				financeChargeSaleEvent.CardId = DataRecord.Card.Id;
				// Tagged with the sale-discount screen and as tax inclusive, the same tags the
				// discount sales get.
				financeChargeSaleEvent.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)CreatedByScreen.SaleDiscount));
                financeChargeSaleEvent.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));

				ISaleEventLine newLine = SaleService.GetNewLine();
				// One line carrying the whole charge, posted to the finance-charges default
				// account.
				newLine.Amount.Value = DataRecord.FinanceCharge;
				newLine.AccountId = GetFinanceChargeAccountId();
				financeChargeSaleEvent.Lines.Add(newLine);
			}

			return financeChargeSaleEvent;
		}

		public IEnumerable<UIApplySaleDiscountHelper> CreateDiscounts()
		{
			string cardName = DataRecord.Card.CardName;
			IList<UIApplySaleDiscountHelper> helpers = new List<UIApplySaleDiscountHelper>();
			// Only lines flagged as needing a discount are used, and lines without a source sale
			// object are skipped.
			foreach (IUISourceSaleObjectDiscountLine line in DataRecord.Lines.OfType<IUISourceSaleObjectDiscountLine>().Where(x => x.DiscountRequired))
			{
				ISaleEvent newDiscount = null;
				string eventId = "";
				if (line.SaleObject != null)
					{
					if (line.LineType == SaleRegisterType.SaleEvent)
						{
						ISaleEvent saleEvent = ((UISaleEvent)line.SaleObject).BusinessObject;
						newDiscount = SaleService.GetNewDiscount(saleEvent, line.DiscountGiven);
						eventId = saleEvent.EventId;
					}
					if (line.LineType == SaleRegisterType.Order)
					{
						ISaleOrder order = ((UISaleOrder)line.SaleObject).BusinessObject;
						newDiscount = SaleService.GetNewDiscount(order, line.DiscountGiven);
						eventId = order.EventId;
					}
					// When the source has no event id, the auto-increment label stands in for it
					// in the memo.
					if (string.IsNullOrEmpty(eventId))
						eventId = Languages.Enum_Transactions_AutoIncrement;
					if (newDiscount != null)
						{
							newDiscount.Memo = String.Format("{0}: Discounts on {1}", cardName, eventId);
						newDiscount.DateOccurred = DataRecord.DateOccurred.Date;
						newDiscount.Properties.Add(EventPropertyKeys.CreatedByScreen, new PropertyObject((int)CreatedByScreen.SaleDiscount));
						newDiscount.Properties.Add(EventPropertyKeys.IsTaxInclusiveOnScreen, new PropertyObject(true));
						// The helper receives the source object's id and whether it is an order,
						// then is given the context and the card name.
						var helper = new UIApplySaleDiscountHelper(newDiscount, line.SaleObject.Id, line.LineType == SaleRegisterType.Order);
						helper.SetContext(Context);
						helper.InitHelper(DataRecord.Card.CardName);
							helpers.Add(helper);
					}
				}
			}
			return helpers;
		}

		public string EventIdRead
		{
			get
			{
				// The id is fetched once an account is set. Until then null is returned and the
				// fetch is tried again on the next read.
				if (_lastEventIdRead == null && DataRecord.Account != null)
				{
					_lastEventIdRead = ObjectService.GetNextEventId();
				}

				return _lastEventIdRead;
			}
		}
	}
}
