/*
 * Drives the form that refunds the credit on an overpaid sale. On create it reads a sale event id
 * from the entity parameters, adds one refund line for the outstanding credit, and fills the date
 * and bank account from values remembered in the session. After a save it stores those values
 * back, keeps the saved record's id and event number, and in create mode resets to a blank record.
 * Printing a cheque or remittance, marking it printed or sent, and the form's return value then
 * act on that saved record. Event numbers are cached per account until the account changes or a
 * refresh is forced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;


namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public class PayRefundController : BaseControllerEvent<IIntPayRefundEventService, Huxley.API.Entities.Events.IPayRefundEvent, Model.Facades.Base.UIEntityList<UIPayRefundEvent, Huxley.API.Entities.Events.IPayRefundEvent>, UIPayRefundEvent>
	{
		#region Public properties

		/* cm-30916 indicates that this user preference should
		 * not be saved all the time, only when the user has actually
		 * made a change to the preference.  The below is a
		 * suitable implementation that doesn't break this behaviour.
		 *
		 */

		public DateTime LastUsedDateOccurred
		{
			// Falls back to today's client date when nothing is stored; the setter is only called
			// after a successful save, so the preference changes only then.
			get { return SessionStore.GetDateTime(StoreKeys.PayReceiveTransaction_LastUsedDateOccurred, DateUtility.TodayForClient()); }
			set { SessionStore.SetDateTime(StoreKeys.PayReceiveTransaction_LastUsedDateOccurred, value); }
		}

		/* cm-30916 indicates that this user preference should
		 * not be saved all the time, only when the user has actually
		 * made a change to the preference.  The below is a
		 * suitable implementation that doesn't break this behaviour.
		 *
		 */
		public int? LastUsedAccountId
		{
			get
			{
				return SessionStore.GetInt(StoreKeys.PayReceiveTransaction_LastUsedAccountId);
			}

			set
			{
				// A null value removes the key instead of storing anything, so the getter reports
				// no stored account again.
				if (value.HasValue)
				{
					SessionStore.SetInt(StoreKeys.PayReceiveTransaction_LastUsedAccountId, value.Value);
				}
				else
				{
					SessionStore.ClearKey(StoreKeys.PayReceiveTransaction_LastUsedAccountId);
				}
			}
		}

		// If _lastUsedChequeAlreadyPrinted is null, use the user preference
		// once. For all consecutive button clicks, the value of
		// _lastUsedChequeAlreadyPrinted is used.
		private bool? _lastUsedChequeAlreadyPrinted = null;
		public bool LastUsedChequeAlreadyPrinted
		{
			get
			{
				// The user preference is read only on the first get; after that the cached or
				// assigned value is used for the rest of this controller's life.
				if (!_lastUsedChequeAlreadyPrinted.HasValue)
				{
					_lastUsedChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted;
				}
				return _lastUsedChequeAlreadyPrinted.Value;
			}

			set
			{
				_lastUsedChequeAlreadyPrinted = value;
			}
		}

		public bool CanReverse
		{
			get
			{
				// Reversal is offered only for a saved record, and not when the company allows
				// changeable transactions and this record is still financially editable.
				return (!DataRecord.IsNew &&
						!(CompanyPreferences.ChangeableTransactions && ObjectService.IsFinanciallyEditable(DataRecord.BusinessObject)));
			}
		}

		public bool IsDirty
		{
			get { return DataRecord.IsDirty; }
		}

		public bool IsValidRefundAmount(decimal amount)
		{
			// The valid range is (0, limit]; with an outstanding credit of 50, an amount of 50
			// passes while 0 and 50.01 fail.
			return amount > 0 && amount <= LinkedSaleCreditAmount();
		}

		private decimal LinkedSaleCreditAmount()
		{
			// In Create mode the limit is the sale's remaining credit, in Update mode the record's
			// saved amount, and in any other mode 0, so no amount is valid.
			if (EntInfo.Mode == EditMode.Create)
			{
				decimal amountEntered;
				// An overpaid sale has amount plus tax minus paid below zero, and the negation
				// makes the credit positive; for example amount 100, tax 10 and paid 150 give
				// -(110 - 150) = 40.
				if (IsDataRecordForeignCurrency)
					amountEntered = -(DataRecord.LinkedSale.AmountForeign.GetValueOrDefault() + DataRecord.LinkedSale.EffectiveTaxAmountForeign - DataRecord.LinkedSale.PaidToDateForeign);
				else
					amountEntered = -(DataRecord.LinkedSale.Amount.Value + DataRecord.LinkedSale.EffectiveTaxAmount.Value - DataRecord.LinkedSale.PaidToDate.Value);
				return amountEntered;
			}
			else if (EntInfo.Mode == EditMode.Update)
			{
				return DataRecord.Amount.Value;
			}
			else
				return 0;
		}
		#endregion

		#region Dropdown lists

		public List<KeyValuePair<AddressNames, string>> GetAddressNamesList()
		{
			var addressNames = new List<KeyValuePair<AddressNames, string>>();

			foreach (AddressNames addressType in Enum.GetValues(typeof(AddressNames)))
			{
				addressNames.Add(new KeyValuePair<AddressNames, string>(addressType, addressType.GetLocalisedText(ProductProfile)));
			}

			// No need to add any pcash related addresses
			addressNames.Remove(new KeyValuePair<AddressNames, string>(AddressNames.CompanyPCash, AddressNames.CompanyPCash.GetLocalisedText(ProductProfile)));

			return addressNames;
		}

		public List<KeyValuePair<UIDocumentAction, string>> GetRemittanceMethodTypeList()
		{
			var remittanceTypes = new List<KeyValuePair<UIDocumentAction, string>>();

			foreach (UIDocumentAction remittanceType in Enum.GetValues(typeof(UIDocumentAction)))
			{
				remittanceTypes.Add(new KeyValuePair<UIDocumentAction, string>(remittanceType, remittanceType.GetLocalisedText(ProductProfile)));
			}

			return remittanceTypes;
		}
		#endregion

		protected override void OnAfterLoadReversal(UIPayRefundEvent original)
		{
			base.OnAfterLoadReversal(original);

			// Reversals are cancelled for remittance, unprinted and without an address, and they
			// take a forced number from the reversal sequence.
			DataRecord.Memo = string.Format(Huxley.UI.Resources.Languages.Event_ReversalMemoText, original.EventId, original.Card.CardName);
			DataRecord.RemittanceStatus = UIDocumentAction.Cancelled;
			DataRecord.ChequeAlreadyPrinted = false;
			DataRecord.Address = "";

			SetNewEventId(DataRecord, true);
		}

		#region Data record methods

		protected override void OnAfterDataRecordCreated(UIPayRefundEvent dataRecord)
		{
			// The parameters must be an object array whose first element is the sale event's int
			// id; a null or empty array is rejected here, and a different shape fails at the casts
			// below.
			if (EntInfo.Parameters == null || !((object[])EntInfo.Parameters).Any())
				throw new ArgumentException("EntityInfo: P0->No SaleEvent id was passed in.");

			Huxley.API.Entities.ISaleEvent saleEvent = this.GetSaleEventByID((int)((object[])EntInfo.Parameters)[0]);

			if (saleEvent == null)
				throw new HuxleyUIException(UIExceptionCode.UnknownSaleEvent);

			// Only an overpaid sale has a credit to refund.
			if (!saleEvent.IsOverpaid)
				throw new ArgumentException("EntityInfo: P0->SaleEvent is not a credit.");

			// The single refund line ties the refund to the sale's account and sale event.
			var payRefundLine = ObjectService.GetNewLine();

			payRefundLine.AccountId = saleEvent.AccountId;
			payRefundLine.SaleEventId = saleEvent.Id;

			dataRecord.BusinessObject.Lines.Add(payRefundLine);

			if (saleEvent.ForeignCurrencyId.HasValue)
			{
				// The foreign credit goes on the line, and the home refund amount is that credit
				// divided by the currency's manual rate, or by 1 when the lookup fails; for
				// example 200 at a rate of 1.25 gives 160. The sale's own rate is kept separately
				// as the original credit rate.
				var refundAmountData = -(saleEvent.AmountForeign.GetValueOrDefault() + saleEvent.EffectiveTaxAmountForeign - saleEvent.PaidToDateForeign);
				payRefundLine.AmountForeign = refundAmountData;
				ICurrencyLookup currency;
				Context.TryGetLookupObject(saleEvent.ForeignCurrencyId.Value, out currency);
				var currentExchangeRate = currency != null ? currency.ManualExchangeRate : 1.0m;

				dataRecord.ForeignCurrencyId = saleEvent.ForeignCurrencyId;
				dataRecord.ForeignCurrencyCode = saleEvent.ForeignCurrencyCode;
				dataRecord.OriginalCreditCurrencyExchangeRate = saleEvent.CurrencyExchangeRate;
				dataRecord.CurrencyExchangeRate = currentExchangeRate;
				dataRecord.RefundAmount = refundAmountData / currentExchangeRate;
			}
			else
			{
				// The home-currency credit is computed the same way as in LinkedSaleCreditAmount
				// and stored on the line.
				decimal amountEntered = -(saleEvent.Amount.Value + saleEvent.EffectiveTaxAmount.Value - saleEvent.PaidToDate.Value);

				payRefundLine.Amount.Value = amountEntered;
			}

			dataRecord.BusinessObject.CardId = saleEvent.CardId;
			dataRecord.BusinessObject.CategoryId = saleEvent.CategoryId;

			dataRecord.LinkedSale = saleEvent;
			dataRecord.Memo = string.Format("{0}: Credit from {1}", dataRecord.Card.CardName, saleEvent.EventId);

			dataRecord.SetAddress(AddressNames.FromThisCopy);

			dataRecord.DateOccurred = LastUsedDateOccurred;

			//(cm-40637)
			dataRecord.ChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted;

			// The account is chosen in this order: the account from the last save; then the
			// default active bank account of Cheque subtype; then the default active
			// MerchantPayment account. It stays null if none of these is found.
			if (LastUsedAccountId.HasValue)
			{
				dataRecord.Account = this.GetAccountByID(LastUsedAccountId.Value);
			}

			if (dataRecord.Account == null)
			{

				using (var acctl = ConstructController<AccountLookupController>())
				{
					if (acctl != null)
					{
						acctl.AccListType = AccountListType.BankAccounts;

						dataRecord.Account = acctl.GetDefaultAccount(account => account.SubType == SubAccountType.Cheque && !account.IsInactiveAccount);

						// (cm-120125)
						if (dataRecord.Account == null)
						{
							dataRecord.Account = acctl.GetDefaultAccount(account => account.SubType == SubAccountType.MerchantPayment && !account.IsInactiveAccount);
						}
					}
				}
			}

			// New refunds default to not sending a remittance; the base hook runs last, after
			// every field is filled.
			dataRecord.RemittanceStatus = UIDocumentAction.DoNotSend;
			base.OnAfterDataRecordCreated(dataRecord);
		}

		protected override void SaveChangesPostPerformSave(IUIObject uiObjectToSave, object savedObject)
		{
			var savedPayRefundObj = savedObject as Huxley.API.Entities.Events.IPayRefundEvent;

			// The date (time stripped) and the account are remembered only when the saved object
			// is a pay refund, and so is the id and event number used by the print and mark
			// methods.
			if (savedPayRefundObj != null)
			{
				LastUsedDateOccurred = DataRecord.DateOccurred.Date;

				//(cm-250369)
				LastUsedAccountId = DataRecord.BusinessObject.AccountId;

				this.lastCreatedId = savedPayRefundObj.Id;
				this.lastCreatedEventId = savedPayRefundObj.EventId;
			}

			// After a create the form moves to a blank record, which is why later actions use
			// lastCreatedId instead of DataRecord.Id.
			if (EntInfo.Mode == EditMode.Create)
			{
				this.ResetData();
			}
		}
		#endregion End Data record methods

		public override Huxley.API.Entities.Events.IPayRefundEvent GetNewItem()
		{
			Huxley.API.Entities.Events.IPayRefundEvent newItem;

			// While a print preview is open, the saved record is reloaded once instead of a new
			// item. Clearing the id makes later calls return new items, and the print methods then
			// fall back to DataRecord.Id.
			if (lastCreatedId.HasValue && PrintPreviewRunning)
			{
				// Keep showing the saved record while its print preview is open
				newItem = ObjectService.GetItemById(lastCreatedId.Value);
				lastCreatedId = null;
			}
			else
			{
				newItem = ObjectService.GetNewItem();
			}

			return newItem;
		}

		/// <summary>
		/// Id and event number of the most recently saved refund; they stay null until a save
		/// succeeds.
		/// </summary>
		private int? lastCreatedId;
		private string lastCreatedEventId;

		public string EventIdRead
		{
			get
			{
				// A number is generated lazily, only once an account has been chosen; before that
				// the getter returns null.
				if (_lastEventIdRead == null && this.DataRecord.Account != null)
				{
					SetNewEventId(DataRecord, true);
				}

				return _lastEventIdRead;
			}
		}

		// String containing the last EventId generated
		private string _lastEventIdRead = null;

		// Contains the account Id of the account associated with the last EventId generated
		// _lastEventIdRead is regenerated if _lastEventIdReadAccount
		// is different from the Account.Id of the data record.

		private int _lastEventIdReadAccount = 0;

		/// <summary>
		/// Set the EventId based on the Account.Id of the data record.If a new EventId has not been
		/// previously generated for that account, get the next EventId.
		/// </summary>
		/// <param name="dataRecord">UIPayRefundEvent</param>
		/// <param name="force">bool</param>
		public void SetNewEventId(UIPayRefundEvent dataRecord, bool force)
		{
			// Without force, a number is fetched only when the account differs from the one behind
			// the cached number. For example, switching from account 5 to 7 fetches a new number,
			// and choosing 7 again keeps it. Reversals draw from the reversal sequence, others
			// from the account's own sequence.
			if (dataRecord != null && dataRecord.Account != null)
			{
				if (force || _lastEventIdReadAccount != DataRecord.Account.Id)
				{
					_lastEventIdReadAccount = DataRecord.Account.Id;

					if (dataRecord.IsReversal)
					{
						_lastEventIdRead = this.ObjectService.GetNextReversalEventId();
					}
					else
					{
						_lastEventIdRead = this.ObjectService.GetNextEventId(dataRecord.Account.Id);
					}
				}
			}
		}

		private MerchantFeeEvent _merchantFee;
		public MerchantFeeEvent MerchantFee
		{
			get
			{
				// A null result is not cached, so each get looks the fee up again until one
				// exists; RefreshMerchantFee forces a reload.
				if (_merchantFee == null)
				{
					_merchantFee = GetMerchantFee();
				}
				return _merchantFee;
			}
		}

		public void RefreshMerchantFee()
		{
			_merchantFee = GetMerchantFee();
		}

		/// <summary>
		/// Gets the FormPrintingParams for a cheque print request
		/// </summary>
		/// <returns>FormPrintingParams</returns>
		public Huxley.RF.API.Core.ViewModels.FormPrintingParams GetPrintChequeParams()
		{
			// The record is reloaded from the service so the cheque uses its stored id and
			// account; one copy is printed in the no-stub layout.
			var recordId = lastCreatedId ?? DataRecord.Id;

			// (cm-230980)
			var cashPayment = ObjectService.GetItemById(recordId);

			var formChequeParams = new Huxley.RF.API.FormTemplates.Parameters.Cheques.FormChequeParams()
			{
				RecordId = cashPayment.Id,
				NoOfCopies = 1,
				AccountId = cashPayment.AccountId,
				Layout = Huxley.RF.API.FormTemplates.Parameters.Cheques.ChequeLayout.NoStub
			};
			return formChequeParams;
		}

		/// <summary>
		/// Gets the FormTemplateDefinition.
		/// </summary>
		/// <param name="formsFactory">IFormsFactory</param>
		/// <returns>FormTemplateDefinition</returns>
		public Huxley.RF.API.FormTemplates.FormTemplateDefinition GetPrintChequeTemplateDefinition(Huxley.RF.API.FormTemplates.IFormsFactory formsFactory)
		{
			// Returns the first no-stub cheque template, or null when none is defined.
			return formsFactory.GetFormTemplateDefinitions(Huxley.RF.API.FormTemplates.FormCategories.Cheques).FirstOrDefault(t => t.TemplateType == Huxley.RF.API.FormTemplates.FormTemplateType.NoStub);
		}

		/// <summary>
		/// Gets the FormPrintingParams for a remittance print request
		/// </summary>
		/// <returns>FormPrintingParams</returns>
		public Huxley.RF.API.Core.ViewModels.FormPrintingParams GetPrintRemittanceParams()
		{
			var recordId = lastCreatedId ?? DataRecord.Id;

			return new Huxley.RF.API.Core.ViewModels.FormPrintingParams()
			{
				RecordId = recordId,
				NoOfCopies = 1
			};
		}

		/// <summary>
		/// Gets the FormTemplateDefinition.
		/// </summary>
		/// <param name="formsFactory">IFormsFactory</param>
		/// <returns>FormTemplateDefinition</returns>
		public Huxley.RF.API.FormTemplates.FormTemplateDefinition GetPrintRemittanceTemplateDefinition(Huxley.RF.API.FormTemplates.IFormsFactory formsFactory)
		{
			// Returns the first remittance template in the refund subcategory, or null when there
			// is none.
			return formsFactory.GetFormTemplateDefinitions(Huxley.RF.API.FormTemplates.FormCategories.Remittance, Huxley.RF.API.FormTemplates.FormSubCategories.AchPvcsRefund).FirstOrDefault();
		}

		/// <summary>
		/// Marks the Pay Refund transaction as printed.
		/// </summary>
		public void MarkAsPrinted()
		{
			var recordId = lastCreatedId ?? DataRecord.Id;
			// The event number is taken from the same source as the id, so the pair matches.
			var recordNumber = lastCreatedEventId ?? DataRecord.EventId;

			this.ObjectService.UpdateChequeAlreadyPrinted(new[] { recordId }, new[] { recordNumber });
		}

		/// <summary>
		/// Marks the Pay Refund transaction as submitted.
		/// </summary>
		public void MarkAsRemittanceDelivered()
		{
			var recordId = lastCreatedId ?? DataRecord.Id;
			// Marks only this one record as sent.
			this.ObjectService.UpdateDocumentAction(new[] { recordId }, DocumentAction.MarkAsSent);
		}

		/// <summary>
		/// Return the pay refund id as a return value from the form action to a calling window that
		/// Use the Payment Status Bar.
		/// </summary>
		public int? GetFormReturnValue()
		{
			return this.lastCreatedId ?? DataRecord.Id;
		}

		private CallingForm _isCalledFrom;
		public bool IsCalledFrom(CallingForm formToCheck)
		{
			// Zero, the enum default, means not yet worked out. The first call caches Unknown or
			// MatchTransactions, and it is MatchTransactions only when the parameters hold a bank
			// feed statement line followed by a UIAccount.
			if (_isCalledFrom == 0)
			{
				_isCalledFrom = CallingForm.Unknown;
				if (EntInfo.Parameters != null)
				{

					if (((object[])EntInfo.Parameters).Length >= 2)
					{
						if (((object[])EntInfo.Parameters)[0] is UIBankFeedStatementLine)
						{
							if (((object[])EntInfo.Parameters)[1] is Huxley.UI.Model.Facades.Accounts.UIAccount)
							{
								this._isCalledFrom = CallingForm.MatchTransactions;
							}
						}
					}
				}
			}
			return _isCalledFrom == formToCheck;
		}

		private MerchantFeeEvent GetMerchantFee()
		{
			// Takes the first cash payment linked to this refund whose amount plus tax is
			// positive, and the fee is that total; for example 2.50 plus 0.25 tax gives 2.75. A
			// null ObjectService makes the whole chain yield null, so no fee is returned.
			var paymentFee = this.ObjectService?.GetCashPaymentEventsByRefundIds(new int[] { this.DataRecord.BusinessObject.Id }).FirstOrDefault(i => i.Amount.Value + i.EffectiveTaxAmount.Value > 0);

			if (paymentFee != null)
			{
				var merchantFee = new MerchantFeeEvent
				{
					Id = paymentFee.Id,
					Amount = paymentFee.Amount.Value + paymentFee.EffectiveTaxAmount.Value,
				};

				return merchantFee;
			}

			return null;
		}

		/// <summary>
		/// Indicates that print preview is running
		/// </summary>
		public bool PrintPreviewRunning = false;
	}

	/// <summary>
	/// Lightweight version of Payment Fee. Only contains what is really required
	/// </summary>
	public class MerchantFeeEvent
	{
		public int? Id
		{
			get; 
			set;
		}

		public decimal? Amount
		{
			get;
			set;
		}
	}
}
