using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A payment paid or received on one line of the bank register, applied to the card's open transactions.</summary>
    public abstract class UIPaymentHelperObject<T> : UIHelperObject<T> where T : class, IHelperObject
    {
        private UITaxCodeLookup _taxCode;

        protected UIPaymentHelperObject()
        {
        }

        protected UIPaymentHelperObject(T helperObject) : base(helperObject)
        {
        }

        public UIAccount EventAccount
        {
            get { return AccountOf(BusinessObject.EventAccountId); }
            set { BusinessObject.EventAccountId = value?.Id ?? 0; OnPropertyChanged(nameof(EventAccount)); }
        }

        /// <summary>The tax code the card gives the payment; a payment records none, so it is kept on the screen only.</summary>
        public UITaxCodeLookup TaxCode
        {
            get { return _taxCode; }
            set { _taxCode = value; OnPropertyChanged(nameof(TaxCode)); }
        }
    }
}
