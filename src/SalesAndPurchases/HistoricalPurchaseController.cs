/*
 * Drives editing of historical purchase events. It loads or creates a purchase container through
 * the historical purchase context and hands its purchase to the base event controller. New records
 * are filled with a card, a date, a memo and supplier defaults. GetNewItem and GetDataObject store
 * the container and the supplier default tax code in fields. SetCardDefaults, CanReverse,
 * EventIdRead and SetNewEventId read those fields later, so one of the two loaders has to run
 * first. On save, SetContainerWithObjectsToProcess puts the edited purchase into the outgoing
 * container and collects local validation results.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    using System;
    using System.Collections.Generic;
    using Base;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Context.SalesAndPurchases;
    using VALNEVIK.Huxley.UI.Resources;
    using Model.Facades.Events;

    /// <summary>
    /// The controller for Historical Purchases
    /// </summary>
    public class HistoricalPurchaseController :
        BaseControllerEvent<VALNEVIK.Huxley.API.Services.Accounting.IIntPurchaseEventService,
        IPurchaseEvent, UIHistoricalPurchase>
    {
		/// <summary>
		/// Set by GetNewItem or GetDataObject and null until one of them runs; CanReverse and
		/// SetNewEventId check it for null.
		/// </summary>
		private IHistoricalPurchaseContainer _container;
		/// <summary>
		/// Supplier default tax code taken from the loaded container; SetCardDefaults falls back to
		/// it when the supplier does not use its own tax code.
		/// </summary>
		private ITaxCode _defaultTaxCode;
		/// <summary>
		/// Cached next event id: EventIdRead fills it on the first read, and SetNewEventId
		/// refreshes it.
		/// </summary>
		private string _lastEventIdRead;
		#region properties

		/// <summary>
		///  Context property
		/// </summary>
		public new HistoricalPurchaseContext Context
		{
			get
			{
				var context = base.Context as HistoricalPurchaseContext;

				// When the base context is not a HistoricalPurchaseContext, a new wrapper around
				// it is built on every read rather than cached.
				return context is null ? new HistoricalPurchaseContext(base.Context) : context;
			}
		}

		public DateTime LastUsedDateOccurred
		{
			// Stored per session so consecutive new purchases share a date; until a value is
			// stored, it defaults to the day before the accounting conversion date.
			get { return SessionStore.GetDateTime(StoreKeys.NewHistoricalPurchase_LastUsedDateOccured, Context.AccountingProperties.ConvertDate.AddDays(-1)); }
			set { SessionStore.SetDateTime(StoreKeys.NewHistoricalPurchase_LastUsedDateOccured, value); }
		}

		public bool IsFinancialEditable { get { return Context.GetContainerObject().IsFinanciallyEditable; } }

		protected override void OnAfterLoadReversal(UIHistoricalPurchase orginal)
		{
			base.OnAfterLoadReversal(orginal);
			DataRecord.Memo = string.Format(Languages.Purchase_ReversalMemoText, orginal.EventId);
		}

		/// <summary>
		/// Indicates whether to display the category columns
		/// </summary>
		public bool UseCategoryTracking 
		{ 
			get 
			{ 
				return base.CompanyPreferences.TrackCategories; 
			} 
		}

		/// <summary>
		/// Indicates whether to display the currency button on the invoice form
		/// </summary>
		public bool ShowCurrency 
		{ 
			get 
			{ 
				return base.CompanyPreferences.UseMultiCurrency; 
			} 
		}

		private int? DefaultCardId
		{
			get
			{
				// Only a boxed int in the first parameter counts. Parameters {42} give 42, while
				// {"42"} or an empty array give null.
				if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 0 && EntInfo.Parameters[0] is int)
					return Convert.ToInt32(EntInfo.Parameters[0]);

				return null;
			}
		}

		#endregion

		#region overrides

		/// <summary>
		/// Gets the new item.
		/// </summary>
		/// <returns></returns>
		public override IPurchaseEvent GetNewItem()
		{
			// Keeps the container so that later calls such as SetCardDefaults, CanReverse and
			// EventIdRead work on this same new purchase.
			_container = Context.GetNewContainerObject();
			if (_container is null || _container.HistoricalPurchase is null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoObjectFoundInTheSystem);
            }
			_defaultTaxCode = _container.DefaultSupplierTaxStatusTaxCode;

			return _container.HistoricalPurchase;
		}

		/// <summary>
		/// Gets the data object.
		/// </summary>
		/// <returns></returns>
		public override IPurchaseEvent GetDataObject()
		{
			if (EntInfo.Id is null)
				return null;

			// In reversal mode the context builds a reversal container for the id instead of
			// loading the stored purchase.
			_container = InReversalMode ? Context.GetReversalContainerObject((int)EntInfo.Id) : Context.GetContainerObjectById((int)EntInfo.Id);
			if (_container is null || _container.HistoricalPurchase is null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoObjectFoundInTheSystem);
            }

			_defaultTaxCode = _container.DefaultSupplierTaxStatusTaxCode;

			return _container.HistoricalPurchase;
		}

		/// <summary>
		/// Sets the business object.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="results">The results.</param>
		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, System.Collections.Generic.List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			var historicalPurchaseContainer = container as IHistoricalPurchaseContainer;

			if (historicalPurchaseContainer is null)
				return;

			// A container that already carries a purchase is left as it is, so the data record is
			// attached only once.
			if (historicalPurchaseContainer.HistoricalPurchase != null)
				return;

			// Attaches the edited purchase, then appends the record's local validation results to
			// the caller's list.
			historicalPurchaseContainer.HistoricalPurchase = DataRecord.BusinessObject;

			var localValidator = DataRecord as IUIValidatableLocal;

			if (localValidator != null)
			{
				results.AddRange(localValidator.ValidationResultsLocal());
			}
		}

		/// <summary>
		/// Called after [data record created].
		/// </summary>
		/// <param name="dataRecord">The data record.</param>
		protected override void OnAfterDataRecordCreated(UIHistoricalPurchase dataRecord)
		{
			base.OnAfterDataRecordCreated(dataRecord);
			// Pre-selects the card passed as the first entity parameter, if any, and the last date
			// used in this session.
			dataRecord.BusinessObject.CardId = DefaultCardId;
			dataRecord.DateOccurred = LastUsedDateOccurred;
			dataRecord.Memo = "Pre-conversion Purchase";

			if (dataRecord.Card != null)
				SetCardDefaults();
		}

		#endregion

		#region methods

		/// <summary>
		/// Sets the card defaults.
		/// </summary>
		public void SetCardDefaults()
		{
			if (DataRecord.CardEntity != null)
			{
				// The cast throws if the card entity's business object is not an ISupplier.
				Model.Facades.Cards.UISupplier card = new Model.Facades.Cards.UISupplier((ISupplier)DataRecord.CardEntity.BusinessObject);
				card.SetContext(Context);

			    // The supplier's own tax code wins when the supplier is set to use it; otherwise
			    // the stored default tax code is wrapped as a UI model.
			    DataRecord.TaxCode = card.BuyingDetails.UseSupplierTaxCode
			        ? card.BuyingDetails.TaxCode
			        : this.ConstructUIModel<ITaxCode,
			            Model.Facades.TaxCodes.UITaxCode>(_defaultTaxCode);
			    DataRecord.CreditTerms.BusinessObject.PaymentType = card.BuyingDetails.CreditTerms.BusinessObject.PaymentType;
			    DataRecord.CreditTerms.BusinessObject.NumberOfDaysForDiscount = card.BuyingDetails.CreditTerms.BusinessObject.NumberOfDaysForDiscount;
			    DataRecord.CreditTerms.BusinessObject.NumberOfDaysForBalanceDue = card.BuyingDetails.CreditTerms.BusinessObject.NumberOfDaysForBalanceDue;
			    DataRecord.CreditTerms.BusinessObject.DiscountForEarlyPayment = card.BuyingDetails.CreditTerms.BusinessObject.DiscountForEarlyPayment;
			    DataRecord.CreditTerms.BusinessObject.ChargeForLatePayment = card.BuyingDetails.CreditTerms.BusinessObject.ChargeForLatePayment;
			}
		}

        public bool CanReverse
        {
            get
            {
                // True only when all of these hold: the purchase is a saved one being updated, the
                // controller is not in reversal mode, and a container is loaded. In addition,
                // either changeable transactions are off or the purchase is no longer financially
                // editable. For example, changeable transactions on with IsFinanciallyEditable
                // true gives false.
                return EntInfo.Mode == EditMode.Update
                       && InReversalMode == false
                       && _container != null
                       && (!CompanyPreferences.ChangeableTransactions || _container.IsFinanciallyEditable == false);
            }
        }

        public string EventIdRead
        {
            get
            {
                // Fetched once and then cached; the first read dereferences _container, so a
                // loader must have run before it.
                if (_lastEventIdRead is null)
                {
                    _lastEventIdRead = _container.NextEventId;
                }

                return _lastEventIdRead;
            }
        }

        public void SetNewEventId(UIHistoricalPurchase dataRecord)
		{
	        // Refreshes the cached id only when the record has an account and a container is
	        // loaded; otherwise the previous id stays.
	        if (dataRecord != null && dataRecord.Account != null && _container != null)
	        {
	            _lastEventIdRead = _container.NextEventId;
	        }
		}
		#endregion
	}
}
