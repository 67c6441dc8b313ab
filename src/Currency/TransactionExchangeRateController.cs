/*
 * Sets up the transaction exchange rate dialog opened from a transaction screen. The caller passes
 * parameters by position: a currency id or code, the rate, the amounts, the calling screen and a
 * value-expiry flag, plus change-currency and set-rate flags for some screens. The calling screen
 * decides whether the currency and the rate can be edited and whether a caption is suggested. The
 * edited rate can be written back to the currency record, after which the caches are refreshed, or
 * reset to the currency's manual rate.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Currency
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.API.Configuration;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Currency;
	using VALNEVIK.Huxley.UI.Model.Facades.Events;
	using VALNEVIK.Huxley.UI.Model.Interfaces;
	using VALNEVIK.Huxley.UI.Resources;

	public class TransactionExchangeRateController : BaseControllerBusinessObject<IUITransactionExchangeRate, UITransactionExchangeRate>
	{
		private int _currencyId;
		private ICurrencyService _currencyService;
		private UITransactionExchangeRate _transactionExchangeRate;

		protected override void OnAfterInitializedController()
		{
			bool hasValueExpiry;

			// Once any parameter is passed, indexes 0 to 4 must be present, and screens that read
			// indexes 5 and 6 need seven entries. A value of the wrong type makes its cast throw.
			if (this.EntInfo.Parameters != null && this.EntInfo.Parameters.Any())
			{
				// get all the values out of the params
				if (this.EntInfo.Parameters[0] is int)
				{
					this._currencyId = (int)this.EntInfo.Parameters[0];
				}
				else
				{
					// the variable is a string
					string transCurrencyCode = (string)this.EntInfo.Parameters[0];
					// A code with no matching lookup leaves the currency id at 0.
					ICurrencyLookup lookup = ModelUtils.GetCurrencyLookupByCode(this.Context, transCurrencyCode);

					this._currencyId = lookup != null ? lookup.Id : 0;
				}

				this.TransactionRate = (decimal)this.EntInfo.Parameters[1];
				var transactionAmounts = (IEnumerable<decimal>)this.EntInfo.Parameters[2];
				this.TransactionScreen = (UIViewType)this.EntInfo.Parameters[3];
				hasValueExpiry = (bool)this.EntInfo.Parameters[4];

				this.TransactionExchangeRate = new UITransactionExchangeRate(this.Context, this._currencyId, this.TransactionRate, transactionAmounts);

				// Set the label
				this.SuggestedCaption = Languages.Rate.Replace("&", null).Replace(":", null);

				// The default caption is the Rate label with ampersands and colons removed; the
				// money, invoice-type and bill screens clear it again.
				switch (this.TransactionScreen)
				{
					// On the money and bill screens the currency can change only if the rate can
					// also be set. For example, set-rate false with change-currency true still
					// allows no currency change.
					case UIViewType.ReceiveMoney:     // Money Screen
						this.CanSetRate = (bool)this.EntInfo.Parameters[6];
						this.CanChangeCurrency = this.CanSetRate && (bool)this.EntInfo.Parameters[5];
						this.SuggestedCaption = null;
						break;

					case UIViewType.MultipleInvoice:  // Invoice screens
					case UIViewType.BillOrder:
					case UIViewType.RebateSetup:
						this.CanChangeCurrency = (bool)this.EntInfo.Parameters[5];
						this.CanSetRate = (bool)this.EntInfo.Parameters[6];
						this.SuggestedCaption = null;
						break;

					// Line-item and purchase order screens keep the currency fixed and allow a
					// rate edit only when the value-expiry flag is true.
					case UIViewType.QuoteOrderLine: // Quote Order List Line Item
					case UIViewType.InvoiceOrderLine: // Invoice Order List Line Item
						this.CanChangeCurrency = false;
						this.CanSetRate = hasValueExpiry;
						break;

					case UIViewType.QuoteListLine: // Quote Line Item
						this.CanChangeCurrency = false;
						this.CanSetRate = hasValueExpiry;
						break;

					case UIViewType.PurchaseOrder: // Purchase Order
						this.CanChangeCurrency = false;
						this.CanSetRate = hasValueExpiry;
						break;

					case UIViewType.PaymentFor: // Payment
						this.CanChangeCurrency = false;
						this.CanSetRate = false;
						break;

					case UIViewType.Bill: // Bill
						this.CanSetRate = (bool)this.EntInfo.Parameters[6];
						this.CanChangeCurrency = this.CanSetRate && (bool)this.EntInfo.Parameters[5];
						this.SuggestedCaption = null;
						break;

					// Any screen not listed above, timesheet and workflow included, gets a dialog
					// where neither currency nor rate can be changed.
					case UIViewType.TimesheetInvoice:
					case UIViewType.WorkflowJobDisplay:
					default:
						this.CanSetRate = false;
						this.CanChangeCurrency = false;
						break;
				}

				//Set to show total summary control
				this.ShowTotalSummary = true;
			}

			base.OnAfterInitializedController();
		}

		public void InjectCurrencyService(ICurrencyService currencyService)
		{
			this._currencyService = currencyService;
		}

		public void UpdateCurrencyRate()
		{
			// Nothing is saved without a currency lookup, or when the lookup's entity is not a
			// UICurrency.
			if (this.TransactionExchangeRate.CurrencyLookup == null)
			{
				return;
			}

			// Don't save a local currency record
			var currencyModel = this.TransactionExchangeRate.CurrencyLookup.GetUIEntityFromLookup() as UICurrency;

			if (currencyModel == null)
			{
				return;
			}

			// An injected service takes precedence; otherwise one is created on first use and kept
			// for later calls.
			if (this._currencyService == null)
			{
				this._currencyService = this.Context.CreateService<ICurrencyService>(false);
			}

			currencyModel.ExchangeRate = this.TransactionExchangeRate.CurrencyExchangeRate;

			this._currencyService.UpdateItem(currencyModel.BusinessObject);

			// Caches need to be refreshed
			Context.RefreshCache(SetType.Currency, SetType.BankAccount);
		}

		public void RevertTransactionExchangeRate()
		{
			if (this.TransactionExchangeRate.CurrencyLookup == null)
			{
				return;
			}

			// Reverting copies the currency's stored manual rate over the rate edited for this
			// transaction.
			this.TransactionExchangeRate.CurrencyExchangeRate = this.TransactionExchangeRate.CurrencyLookup.BusinessObject.ManualExchangeRate;
		}

		public decimal TransactionRate { get; set; }

		public IEnumerable<decimal> TransactionAmounts { get; private set; }

		public UIViewType TransactionScreen { get; private set; }

		public bool DataRecordIsNew { get; private set; }

		public bool CanChangeCurrency { get; private set; }

		public bool CanSetRate { get; private set; }

		public bool ShowTotalSummary { get; private set; }

		public string SuggestedCaption { get; private set; }

		public UITransactionExchangeRate TransactionExchangeRate
		{
			get
			{
				// Created on first read if initialisation didn't set it, using the current id,
				// rate and amounts.
				return this._transactionExchangeRate ?? (this._transactionExchangeRate = new UITransactionExchangeRate(this.Context, this._currencyId, this.TransactionRate, this.TransactionAmounts));
			}

			set
			{
				this._transactionExchangeRate = value;
			}
		}

		public string LocalCurrencyCode
		{
			get
			{
				// Without company settings the code falls back by compliance region: New Zealand
				// gives NZD and every other region gives AUD.
				if (this.Context.CompanySettings != null)
				{
					return this.Context.CompanySettings.LocalCurrencyFormat.CurrencyCode;
				}

				return this.Context.ComplianceRegion == ComplianceRegion.NewZealand ? "NZD" : "AUD";
			}
		}
	}
}
