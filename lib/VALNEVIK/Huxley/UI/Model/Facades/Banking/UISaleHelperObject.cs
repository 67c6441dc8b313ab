using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A sale paid as it is made, entered on one line of the bank register: the customer, the account sold on, its job and tax code.</summary>
    public class UISaleHelperObject : UIObject<ISaleHelperObject>
    {
        public UISaleHelperObject()
        {
        }

        public UISaleHelperObject(ISaleHelperObject helperObject) : base(helperObject)
        {
        }

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(EventId)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public decimal EventAmount
        {
            get { return BusinessObject.EventAmount; }
            set { BusinessObject.EventAmount = value; OnPropertyChanged(nameof(EventAmount)); }
        }

        public UIAccount LineAccount
        {
            get
            {
                IAccount account;
                return Context != null && Context.TryGetReferenceObject(BusinessObject.LineAccountId, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.LineAccountId = value?.Id ?? 0; OnPropertyChanged(nameof(LineAccount)); }
        }

        public UIJob Job
        {
            get
            {
                IJob job;
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJob, UIJob>(job) : null;
            }
            set { BusinessObject.JobId = value?.Id; OnPropertyChanged(nameof(Job)); }
        }

        public UICardLookup Card => Lookup<ICardLookup, UICardLookup>(BusinessObject.CardId);

        public UITaxCodeLookup TaxCode
        {
            get { return Lookup<ITaxCodeLookup, UITaxCodeLookup>(BusinessObject.TaxCodeId); }
            set { BusinessObject.TaxCodeId = value?.Id; OnPropertyChanged(nameof(TaxCode)); }
        }

        private TUI Lookup<TLookup, TUI>(int? id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }
    }
}
