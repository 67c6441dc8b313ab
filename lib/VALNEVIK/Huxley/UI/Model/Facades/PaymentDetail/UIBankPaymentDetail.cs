/*
 * Binds bank payment details: the email address and the DocumentAction chosen as the remittance
 * method. Each setter writes to the wrapped IBankPaymentDetails and then notifies, and neither
 * value is checked here.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail
{
    public class UIBankPaymentDetail : UIObject<IBankPaymentDetails>
    {
        public UIBankPaymentDetail()
        {
        }

        public UIBankPaymentDetail(IBankPaymentDetails details) : base(details)
        {
        }

        public string Email
        {
            get { return BusinessObject.Email; }
            set { BusinessObject.Email = value; OnPropertyChanged(nameof(Email)); }
        }

        public DocumentAction RemittanceMethod
        {
            get { return BusinessObject.RemittanceMethod; }
            set { BusinessObject.RemittanceMethod = value; OnPropertyChanged(nameof(RemittanceMethod)); }
        }
    }
}
