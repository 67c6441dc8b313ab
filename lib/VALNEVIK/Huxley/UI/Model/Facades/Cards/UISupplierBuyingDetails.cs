/*
 * Editable buying details of a supplier card. Plain values pass through to the wrapped details,
 * and each setter raises a change notice named after its property. Credit terms are wrapped once
 * and kept. The expense account, tax codes, purchase comment and shipping method are each resolved
 * from a stored id through the context on every read; each is null when the id is empty, there is
 * no context or nothing matches.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UISupplierBuyingDetails : UIObject<ISupplierBuyingDetails>
    {
        public UISupplierBuyingDetails()
        {
        }

        public UISupplierBuyingDetails(ISupplierBuyingDetails buyingDetails) : base(buyingDetails)
        {
        }

        private UICreditTerms _creditTerms;

        /// <summary>
        /// Built on first read and held for the life of this facade, so edits and snapshots on it
        /// act on one object.
        /// </summary>
        public UICreditTerms CreditTerms => _creditTerms ?? (_creditTerms = BuildUIObject<ICreditTerms, UICreditTerms>(BusinessObject.CreditTerms));

        /// <summary>Whether the supplier's tax code is used on its purchases instead of the items'.</summary>
        public bool UseSupplierTaxCode
        {
            get { return BusinessObject.UseSupplierTaxCode; }
            set { BusinessObject.UseSupplierTaxCode = value; OnPropertyChanged(nameof(UseSupplierTaxCode)); }
        }

        public decimal CreditLimit
        {
            get { return BusinessObject.CreditLimit; }
            set { BusinessObject.CreditLimit = value; OnPropertyChanged(nameof(CreditLimit)); }
        }

        public int? TaxCodeId
        {
            get { return BusinessObject.TaxCodeId; }
            // Changing it changes what TaxCode returns on its next read.
            set { BusinessObject.TaxCodeId = value; OnPropertyChanged(nameof(TaxCodeId)); }
        }

        public int? FreightTaxCodeId
        {
            get { return BusinessObject.FreightTaxCodeId; }
            set { BusinessObject.FreightTaxCodeId = value; OnPropertyChanged(nameof(FreightTaxCodeId)); }
        }

        public PurchaseLayoutType PurchaseLayout
        {
            get { return BusinessObject.PurchaseLayout; }
            set { BusinessObject.PurchaseLayout = value; OnPropertyChanged(nameof(PurchaseLayout)); }
        }

        public UIDocumentAction PurchaseDelivery
        {
            get { return (UIDocumentAction)BusinessObject.PurchaseDelivery; }
            // Converted by numeric value both ways, so UIDocumentAction and DocumentAction must
            // keep matching numbers.
            set { BusinessObject.PurchaseDelivery = (DocumentAction)value; OnPropertyChanged(nameof(PurchaseDelivery)); }
        }

        public int? ExpenseAccountId
        {
            get { return BusinessObject.ExpenseAccountId; }
            // Also raises a notice for ExpenseAccount, since that value is derived from this id
            // and bound views must read it again.
            set { BusinessObject.ExpenseAccountId = value; OnPropertyChanged(nameof(ExpenseAccountId)); OnPropertyChanged(nameof(ExpenseAccount)); }
        }

        /// <summary>The account purchases from the supplier go to by default, read from the file.</summary>
        public UIAccount ExpenseAccount
        {
            get
            {
                IAccount account;
                // Reads the full account from the reference objects rather than a lookup entry, so
                // the result is a UIAccount.
                return ExpenseAccountId.HasValue && Context != null && Context.TryGetReferenceObject(ExpenseAccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }

        public UITaxCodeLookup TaxCode
        {
            get
            {
                ITaxCodeLookup lookup;
                // Resolved through TaxCodeId; the freight code below does the same through
                // FreightTaxCodeId.
                return TaxCodeId.HasValue && Context != null && Context.TryGetLookupObject(TaxCodeId.Value, out lookup) ? BuildUIObject<ITaxCodeLookup, UITaxCodeLookup>(lookup) : null;
            }
        }

        public UITaxCodeLookup FreightTaxCode
        {
            get
            {
                ITaxCodeLookup lookup;
                return FreightTaxCodeId.HasValue && Context != null && Context.TryGetLookupObject(FreightTaxCodeId.Value, out lookup) ? BuildUIObject<ITaxCodeLookup, UITaxCodeLookup>(lookup) : null;
            }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public string PrintedForm
        {
            get { return BusinessObject.PrintedForm; }
            set { BusinessObject.PrintedForm = value; OnPropertyChanged(nameof(PrintedForm)); }
        }

        public int? PurchaseCommentId
        {
            get { return BusinessObject.PurchaseCommentId; }
            set { BusinessObject.PurchaseCommentId = value; OnPropertyChanged(nameof(PurchaseCommentId)); }
        }

        /// <summary>The comment the supplier's purchases take.</summary>
        public UICommentLookup PurchaseComment
        {
            get
            {
                ICommentLookup lookup;
                // Reads the id from the business object directly rather than through
                // PurchaseCommentId, with the same result.
                return BusinessObject.PurchaseCommentId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.PurchaseCommentId.Value, out lookup) ? BuildUIObject<ICommentLookup, UICommentLookup>(lookup) : null;
            }
        }

        /// <summary>How the supplier's purchases are shipped.</summary>
        public UIShippingMethodLookup ShippingMethod
        {
            get
            {
                IShippingMethodLookup lookup;
                // The shipping method id has no setter on this facade, so it can only show the
                // method, not change it.
                return BusinessObject.ShippingMethodId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.ShippingMethodId.Value, out lookup) ? BuildUIObject<IShippingMethodLookup, UIShippingMethodLookup>(lookup) : null;
            }
        }

    }
}
