/*
 * Builds a new tax component for one tax code from the code, a tax amount and the amount it was
 * worked out on. It creates its own business object, then lets the two amounts be edited with
 * change notices.
 */
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UITaxTransactionComponent : UIObject<ITaxTransactionComponent>
    {
        /// <summary>
        /// taxCode must not be null, since its Id is read here; the linked code is fixed for the
        /// object's life.
        /// </summary>
        public UITaxTransactionComponent(UITaxCode taxCode, decimal amount, decimal taxBasisAmount) : base(ARLiveDynamicType<ITaxTransactionComponent>.NewInstance())
        {
            LinkedTaxCode = taxCode;
            BusinessObject.TaxCodeId = taxCode.Id;
            BusinessObject.Amount = amount;
            BusinessObject.TaxBasisAmount = taxBasisAmount;
        }

        public UITaxCode LinkedTaxCode { get; }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                BusinessObject.Amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public decimal TaxBasisAmount
        {
            get { return BusinessObject.TaxBasisAmount; }
            set
            {
                BusinessObject.TaxBasisAmount = value;
                OnPropertyChanged(nameof(TaxBasisAmount));
            }
        }
    }
}
