using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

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
            get { return (UIDocumentAction)BusinessObject.InvoiceDelivery; }
            set { BusinessObject.InvoiceDelivery = (DocumentAction)value; OnPropertyChanged(nameof(InvoiceDelivery)); }
        }
    }
}
