/*
 * Wraps a customer sale entered as history so it can be edited by its total rather than by lines.
 * Every property passes straight through to the business object and announces its own change. The
 * customer, receivables account and tax code live as ids and are resolved through Context each
 * time they are read, coming back null when the id is missing, no context is set, or no record
 * matches. Assigning null to any of them clears its id.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice owed by a customer before the conversion date, entered by its total.</summary>
    public class UIHistoricalSale : UIEntity<ISaleEvent>
    {
        public UIHistoricalSale()
        {
        }

        public UIHistoricalSale(ISaleEvent businessObject) : base(businessObject)
        {
        }

        public string EventId => BusinessObject.EventId;

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public string CustomerPO
        {
            get { return BusinessObject.CustomerPO; }
            set { BusinessObject.CustomerPO = value; OnPropertyChanged(nameof(CustomerPO)); }
        }

        public decimal TotalAmount
        {
            get { return BusinessObject.TotalAmount; }
            // Only the total is kept; no tax or lines are derived from it here.
            set { BusinessObject.TotalAmount = value; OnPropertyChanged(nameof(TotalAmount)); }
        }

        /// <summary>The customer, as a lookup row.</summary>
        public UICardLookup Card
        {
            get
            {
                ICardLookup lookup;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out lookup) ? BuildUIObject<ICardLookup, UICardLookup>(lookup) : null;
            }
            set
            {
                // Both Card and CardEntity come from CardId, so a change is announced under both
                // names.
                BusinessObject.CardId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(Card));
                OnPropertyChanged(nameof(CardEntity));
            }
        }

        /// <summary>The whole customer card, read from the file.</summary>
        public UICard CardEntity
        {
            get
            {
                ICard card;
                // Gives the full card where Card gives only the lookup row, from the same id.
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        /// <summary>The receivables account the sale is owed on.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        /// <summary>The tax code of the sale; it may be set from a tax code or from its lookup row.</summary>
        public IUIObject TaxCode
        {
            get
            {
                ITaxCode taxCode;
                return BusinessObject.TaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.TaxCodeId.Value, out taxCode) ? BuildUIObject<ITaxCode, UITaxCode>(taxCode) : null;
            }
            // Accepts any facade and stores just the id GetIdentity returns, so a tax code or its
            // lookup row can be assigned alike.
            set { BusinessObject.TaxCodeId = value?.GetIdentity(); OnPropertyChanged(nameof(TaxCode)); }
        }

        /// <summary>
        /// Built anew from the business object's credit terms on every read and never announced as
        /// changed.
        /// </summary>
        public UICreditTerms CreditTerms => BuildUIObject<ICreditTerms, UICreditTerms>(BusinessObject.CreditTerms);
    }
}
