using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What a payment started from another screen is made of, with its account, card, category and tax code read from the file.</summary>
    public class UISpendMoneyHelperObject : UIObject<ISpendMoneyHelperObject>
    {
        public UISpendMoneyHelperObject()
        {
        }

        public UISpendMoneyHelperObject(ISpendMoneyHelperObject helperObject) : base(helperObject)
        {
        }

        public UIAccount EventAccount
        {
            get
            {
                IAccount account;
                return Context != null && Context.TryGetReferenceObject(BusinessObject.EventAccountId, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }

        public DateTime DateOccurred => BusinessObject.DateOccurred;

        public string EventId => BusinessObject.EventId;

        public string Memo => BusinessObject.Memo;

        public decimal EventAmount => BusinessObject.EventAmount;

        public int LineAccountId => BusinessObject.LineAccountId;

        public int? JobId => BusinessObject.JobId;

        public int? CardId => BusinessObject.CardId;

        public UICategoryLookup Category => Lookup<ICategoryLookup, UICategoryLookup>(BusinessObject.CategoryId);

        public UICardLookup Card => Lookup<ICardLookup, UICardLookup>(BusinessObject.CardId);

        public UITaxCodeLookup TaxCode => Lookup<ITaxCodeLookup, UITaxCodeLookup>(BusinessObject.TaxCodeId);

        private TUI Lookup<TLookup, TUI>(int? id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }
    }
}
