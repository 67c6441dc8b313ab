using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>How a card pays or is paid: the method with its card and notes, and the remittance advice.</summary>
    public class UIPaymentDetails : UIObject<IPaymentDetails>
    {
        public UIPaymentDetails()
        {
        }

        public UIPaymentDetails(IPaymentDetails paymentDetails) : base(paymentDetails)
        {
        }

        public enum PaymentDetailsServices
        {
            BankAccountFields
        }

        /// <summary>New details holding only the chosen fields of these.</summary>
        public UIPaymentDetails Clone(PaymentDetailsServices fields)
        {
            var copy = new UIPaymentDetails(new Data.CardPaymentDetails { BankDetails = BusinessObject.BankDetails });
            copy.SetContext(Context);
            return copy;
        }

        private ICardPaymentDetails CardDetails => (ICardPaymentDetails)BusinessObject;

        /// <summary>The stored method of the details; null when none is chosen.</summary>
        public UIPaymentMethod PaymentMethod
        {
            get
            {
                var id = CardDetails.PaymentMethodId;
                return id > 0 ? BuildUIObject<IPaymentMethod, UIPaymentMethod>(Context.CreateService<IPaymentMethodService>().GetItemById(id)) : null;
            }
            set { CardDetails.PaymentMethodId = value?.Id ?? 0; OnPropertyChanged(nameof(PaymentMethod)); }
        }

        public string Notes
        {
            get { return CardDetails.Notes; }
            set { CardDetails.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        public string Email
        {
            get { return BusinessObject.Email; }
            set { BusinessObject.Email = value; OnPropertyChanged(nameof(Email)); }
        }

        public UIDocumentAction RemittanceMethod
        {
            get { return (UIDocumentAction)BusinessObject.RemittanceMethod; }
            set { BusinessObject.RemittanceMethod = (DocumentAction)value; OnPropertyChanged(nameof(RemittanceMethod)); }
        }
    }
}
