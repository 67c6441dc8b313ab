/*
 * Drives editing of historical sale events. It loads a sale container from the historical sale
 * context: a new one, one by id, or a reversal. It passes the container's sale to the base event
 * controller and fills new records with a card, a date, a memo and customer defaults. The loaded
 * container is kept in a field that CanReverse, EventIdRead and SetNewEventId read, so GetNewItem
 * or GetDataObject must run before them. On save, SetContainerWithObjectsToProcess moves the
 * edited sale into the outgoing container when the record allows saving, and collects its local
 * validation results.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    using System;
    using System.Collections.Generic;
    using Base;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Resources;

    /// <summary>
    /// The controller for Historical Sales
    /// </summary>
    public class HistoricalSaleController :
        VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerEvent<VALNEVIK.Huxley.API.Services.Accounting.IIntSaleEventService,
        ISaleEvent, VALNEVIK.Huxley.UI.Model.Facades.Events.UIHistoricalSale>
    {
        /// <summary>
        /// Set by GetNewItem or GetDataObject and null until one of them runs.
        /// </summary>
        private IHistoricalSaleContainer _container;
        /// <summary>
        /// Cached next event id: EventIdRead fills it on the first read, and SetNewEventId
        /// refreshes it.
        /// </summary>
        private string _lastEventIdRead;

        /// <summary>
        /// Gets the last used date occurred.
        /// </summary>
        /// <value>The last used date occurred.</value>
        public DateTime LastUsedDateOccurred
        {
            // Uses its own session key, so sales remember a last date apart from purchases; until
            // a value is set, it defaults to the day before the conversion date.
            get { return SessionStore.GetDateTime(StoreKeys.NewHistoricalSale_LastUsedDateOccured, Context.AccountingProperties.ConvertDate.AddDays(-1)); }
            set { SessionStore.SetDateTime(StoreKeys.NewHistoricalSale_LastUsedDateOccured, value); }
        }

		/// <summary>
		/// Gets the context.
		/// </summary>
		public new HistoricalSaleContext Context
		{
			get
			{
				// If the base context is of another type, a new HistoricalSaleContext wrapping it
				// is built on each read rather than cached.
				var historicalSaleContext = base.Context as HistoricalSaleContext;

				if (historicalSaleContext == null)
				{
					historicalSaleContext = new HistoricalSaleContext(base.Context);
				}

				return historicalSaleContext;
			}
		}

        /// <summary>
        /// Gets the type of the credit limit.
        /// </summary>
        /// <value>The type of the credit limit.</value>
        public PreferencesIfCreditLimitExceededOnSaleAction CreditLimitType
        {
            get
            {
                // Without company preferences, the most restrictive action, NeverAllow, is
                // assumed.
                if (CompanyPreferences != null)
                {
                    return CompanyPreferences.LimitCreditType;
                }
                return PreferencesIfCreditLimitExceededOnSaleAction.NeverAllow;
            }
        }

        /// <summary>
        /// Gets the customer.
        /// </summary>
        /// <param name="cardId">The card id.</param>
        /// <returns></returns>
        public VALNEVIK.Huxley.UI.Model.Facades.Cards.UICustomer GetCustomer(int cardId)
        {
            // Loads the card through a newly created card service; the cast below throws if the
            // card found is not an ICustomer.
            VALNEVIK.Huxley.API.Services.Entities.ICardService bo = Context.CreateService<Huxley.API.Services.Entities.ICardService>(false);
            VALNEVIK.Huxley.UI.Model.Facades.Cards.UICustomer uic = this.ConstructUIModel<ICustomer, VALNEVIK.Huxley.UI.Model.Facades.Cards.UICustomer>((ICustomer)bo.GetItemById(cardId));
            // Runs the controller's UI model setup on the facade before it is returned.
            SetupUIModel(uic);
            return uic;
        }

        protected override void OnAfterLoadReversal(VALNEVIK.Huxley.UI.Model.Facades.Events.UIHistoricalSale orginal)
        {
            base.OnAfterLoadReversal(orginal);
            // Replaces the memo copied from the original with reversal text that names the
            // original event id.
            DataRecord.Memo = string.Format(Languages.Sale_ReversalMemoText, orginal.EventId);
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
                // {"42"} or no parameters give null.
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length > 0 && EntInfo.Parameters[0] is int)
                    return Convert.ToInt32(EntInfo.Parameters[0]);

                return null;
            }
        }

        /// <summary>
        /// Gets the new item.
        /// </summary>
        /// <returns></returns>
        public override ISaleEvent GetNewItem()
        {
            // Keeps the container so that CanReverse and the event id members work on this new
            // sale.
            _container = Context.GetNewContainerObject();

            if (_container is null || _container.HistoricalSale is null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoObjectFoundInTheSystem);
            }

            return _container.HistoricalSale;
        }

        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <returns></returns>
        public override ISaleEvent GetDataObject()
        {
            // Without an id there is nothing to load, so null is returned instead of throwing.
            if (EntInfo.Id is null)
                return null;
            
            // In reversal mode the context builds a reversal container for the id instead of
            // loading the stored sale.
            _container = InReversalMode ? Context.GetReversalContainerObject((int)EntInfo.Id) : Context.GetContainerObject((int)EntInfo.Id);

            if (_container is null || _container.HistoricalSale is null)
            {
                throw new HuxleyUIException(UIExceptionCode.NoObjectFoundInTheSystem);
            }

            return _container.HistoricalSale;
        }

        /// <summary>
        /// Called after [data record loaded].
        /// </summary>
        /// <param name="dataRecord">The data record.</param>
        protected override void OnAfterDataRecordLoaded(VALNEVIK.Huxley.UI.Model.Facades.Events.UIHistoricalSale dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);
            // Reads the context's current container rather than the _container field. When that
            // container has a card, the record's card is replaced by a lookup facade built from
            // it.
            IHistoricalSaleContainer container = Context.GetContainerObject();

            if (container.Card != null)
            {
                dataRecord.Card = this.ConstructUIModel<Presentation.API.PresentationEntities.ICardLookup, VALNEVIK.Huxley.UI.Model.Facades.Cards.UICardLookup>(container.Card);
                SetupUIModel(dataRecord.Card);
            }
        }

        /// <summary>
        /// Called after [data record created].
        /// </summary>
        /// <param name="dataRecord">The data record.</param>
        protected override void OnAfterDataRecordCreated(VALNEVIK.Huxley.UI.Model.Facades.Events.UIHistoricalSale dataRecord)
        {
            base.OnAfterDataRecordCreated(dataRecord);
            // Pre-selects the card from the first entity parameter, if any, and the last date used
            // in this session.
            dataRecord.BusinessObject.CardId = DefaultCardId;
            dataRecord.DateOccurred = LastUsedDateOccurred;
            dataRecord.Memo = "Pre-conversion sale";

            // Customer defaults are copied only when a card was resolved.
            if (dataRecord.Card != null)
                SetCardDefaults();
        }

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);

			var historicalSaleContainer = container as IHistoricalSaleContainer;

			if (historicalSaleContainer is null)
				return;

			// Skips attaching when the container already holds a sale or when the record reports
			// it cannot be saved; in either case no local validation results are added.
			if (historicalSaleContainer.HistoricalSale != null)
				return;

			if (!DataRecord.CanPerformSave)
				return;

			// Attaches the edited sale, then appends the record's local validation results to the
			// caller's list.
			historicalSaleContainer.HistoricalSale = DataRecord.BusinessObject;

			var localValidator = DataRecord as IUIValidatableLocal;

			if (localValidator != null)
			{
				results.AddRange(localValidator.ValidationResultsLocal());
			}
		}

        /// <summary>
        /// Sets the card defaults.
        /// </summary>
        public void SetCardDefaults()
        {
            if (DataRecord.CardEntity != null)
            {
                // The cast throws if the card entity's business object is not an ICustomer.
                VALNEVIK.Huxley.UI.Model.Facades.Cards.UICustomer card = new Model.Facades.Cards.UICustomer((ICustomer)DataRecord.CardEntity.BusinessObject);
                card.SetContext(Context);
                
                // The customer's own tax code is used when the customer is set to use it.
                // Otherwise the company's default customer tax code is loaded by id through the
                // tax code service and wrapped as a UI model.
                DataRecord.TaxCode = card.SellingDetails.UseCustomerTaxCode 
                    ? card.SellingDetails.TaxCode
                    : this.ConstructUIModel<Huxley.API.Services.Entities.ITaxCodeService, ITaxCode, Model.Facades.TaxCodes.UITaxCode>(CompanyPreferences.DefaultCustomerTaxStatusTaxCodeId);
                
				// The five credit term fields are copied one by one onto the record's existing
				// credit terms object.
				DataRecord.CreditTerms.BusinessObject.PaymentType = card.SellingDetails.CreditTerms.BusinessObject.PaymentType;
				DataRecord.CreditTerms.BusinessObject.NumberOfDaysForDiscount = card.SellingDetails.CreditTerms.BusinessObject.NumberOfDaysForDiscount;
				DataRecord.CreditTerms.BusinessObject.NumberOfDaysForBalanceDue = card.SellingDetails.CreditTerms.BusinessObject.NumberOfDaysForBalanceDue;
				DataRecord.CreditTerms.BusinessObject.DiscountForEarlyPayment = card.SellingDetails.CreditTerms.BusinessObject.DiscountForEarlyPayment;
				DataRecord.CreditTerms.BusinessObject.ChargeForLatePayment = card.SellingDetails.CreditTerms.BusinessObject.ChargeForLatePayment;
            }
        }

        public bool CanReverse
        {
            get
            {
                // True only when all of these hold: the sale is a saved one being updated, the
                // controller is not in reversal mode, and a container is loaded. In addition,
                // either changeable transactions are off or the sale is no longer financially
                // editable. For example, changeable transactions on with a financially editable
                // sale gives false.
                return EntInfo.Mode == EditMode.Update
                       && InReversalMode == false
                       && _container != null
                       && (!CompanyPreferences.ChangeableTransactions || _container.isFinanciallyEditable == false);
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

        public void SetNewEventId(VALNEVIK.Huxley.UI.Model.Facades.Events.UIHistoricalSale dataRecord)
        {
            // Refreshes the cached id only when a record with an account is given; otherwise the
            // previous id stays.
            if (dataRecord != null && dataRecord.Account != null)
            {
                _lastEventIdRead = _container.NextEventId;
            }
        }
    }
}
