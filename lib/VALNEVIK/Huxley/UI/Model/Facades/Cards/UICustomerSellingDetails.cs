/*
 * Editable selling details of a customer card. Plain values pass straight through to the wrapped
 * details, and each setter raises a change notice named after its property. Credit terms are
 * wrapped once and kept. The income account and tax code are resolved from stored ids through the
 * context on each read.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICustomerSellingDetails : UIObject<ICustomerSellingDetails>
    {
        public UICustomerSellingDetails()
        {
        }

        public UICustomerSellingDetails(ICustomerSellingDetails sellingDetails) : base(sellingDetails)
        {
        }

        public decimal CreditLimit
        {
            get { return BusinessObject.CreditLimit; }
            set { BusinessObject.CreditLimit = value; OnPropertyChanged(nameof(CreditLimit)); }
        }

        public bool IsOnHold
        {
            get { return BusinessObject.IsOnHold; }
            set { BusinessObject.IsOnHold = value; OnPropertyChanged(nameof(IsOnHold)); }
        }

        private UICreditTerms _creditTerms;

        /// <summary>
        /// Built on first read and kept, so edits and snapshots on the returned terms stay on one
        /// object for the life of this facade.
        /// </summary>
        public UICreditTerms CreditTerms => _creditTerms ?? (_creditTerms = BuildUIObject<ICreditTerms, UICreditTerms>(BusinessObject.CreditTerms));

        /// <summary>The price level the customer buys at; none for the base selling price.</summary>
        public int? PriceLevelId
        {
            get { return BusinessObject.PriceLevelId; }
            set { BusinessObject.PriceLevelId = value; OnPropertyChanged(nameof(PriceLevelId)); }
        }

        /// <summary>Whether the customer's tax code is used on its sales instead of the items'.</summary>
        public bool UseCustomerTaxCode
        {
            get { return BusinessObject.UseCustomerTaxCode; }
            set { BusinessObject.UseCustomerTaxCode = value; OnPropertyChanged(nameof(UseCustomerTaxCode)); }
        }

        public int? TaxCodeId
        {
            get { return BusinessObject.TaxCodeId; }
            set { BusinessObject.TaxCodeId = value; OnPropertyChanged(nameof(TaxCodeId)); }
        }

        public int? FreightTaxCodeId
        {
            get { return BusinessObject.FreightTaxCodeId; }
            set { BusinessObject.FreightTaxCodeId = value; OnPropertyChanged(nameof(FreightTaxCodeId)); }
        }

        public InvoiceLayoutType InvoiceLayout
        {
            get { return BusinessObject.InvoiceLayout; }
            set { BusinessObject.InvoiceLayout = value; OnPropertyChanged(nameof(InvoiceLayout)); }
        }

        public UIDocumentAction InvoiceDelivery
        {
            // The two enums are converted by their numeric value in both directions, so each UI
            // value must share its number with the matching DocumentAction.
            get { return (UIDocumentAction)BusinessObject.InvoiceDelivery; }
            set { BusinessObject.InvoiceDelivery = (DocumentAction)value; OnPropertyChanged(nameof(InvoiceDelivery)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        /// <summary>The account a receipt from the customer goes to by default; null when none is set.</summary>
        public UIAccountLookup IncomeAccount
        {
            get
            {
                IAccountLookup lookup;
                // Read-only here: it comes from the stored income account id, resolved among
                // account lookups, and is null when there is no id, no context or no matching
                // lookup.
                return BusinessObject.IncomeAccountId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.IncomeAccountId.Value, out lookup) ? BuildUIObject<IAccountLookup, UIAccountLookup>(lookup) : null;
            }
        }

        public UITaxCodeLookup TaxCode
        {
            get
            {
                ITaxCodeLookup lookup;
                // Reads through TaxCodeId, so a new id is seen on the next read; the freight tax
                // code has no resolved counterpart here.
                return TaxCodeId.HasValue && Context != null && Context.TryGetLookupObject(TaxCodeId.Value, out lookup) ? BuildUIObject<ITaxCodeLookup, UITaxCodeLookup>(lookup) : null;
            }
        }

    }
}
