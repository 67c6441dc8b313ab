/*
 * Binds card payment details for editing: the card's name and number, plus free notes. Each setter
 * stores the value on the wrapped ICardPaymentDetails before raising the change notice, so
 * handlers read the new value. The card number is kept as text with no format check here.
 */
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail
{
    public class UICardPaymentDetails : UIObject<ICardPaymentDetails>
    {
        public UICardPaymentDetails()
        {
        }

        public UICardPaymentDetails(ICardPaymentDetails details) : base(details)
        {
        }

        public string CardName
        {
            get { return BusinessObject.CardName; }
            set { BusinessObject.CardName = value; OnPropertyChanged(nameof(CardName)); }
        }

        public string CardNumber
        {
            get { return BusinessObject.CardNumber; }
            set { BusinessObject.CardNumber = value; OnPropertyChanged(nameof(CardNumber)); }
        }

        public string Notes
        {
            get { return BusinessObject.Notes; }
            set { BusinessObject.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }
    }
}
