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
    /// <summary>A payment to a supplier entered on one line of the bank register.</summary>
    public class UIPayBillHelperObject : UIObject<IPayBillHelperObject>
    {
        private UITaxCodeLookup _taxCode;

        public UIPayBillHelperObject()
        {
        }

        public UIPayBillHelperObject(IPayBillHelperObject helperObject) : base(helperObject)
        {
        }

        public UIAccount EventAccount
        {
            get
            {
                IAccount account;
                return Context != null && Context.TryGetReferenceObject(BusinessObject.EventAccountId, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.EventAccountId = value?.Id ?? 0; OnPropertyChanged(nameof(EventAccount)); }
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

        /// <summary>The tax code the card gives the payment; a payment records none, so it is kept on the screen only.</summary>
        public UITaxCodeLookup TaxCode
        {
            get { return _taxCode; }
            set { _taxCode = value; OnPropertyChanged(nameof(TaxCode)); }
        }
    }
}
