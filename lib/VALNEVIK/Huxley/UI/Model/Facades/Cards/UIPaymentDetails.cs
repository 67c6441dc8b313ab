/*
 * Wraps stored payment details for screens: each property reads or writes the wrapped object and
 * raises change notice. Card name, number, notes and method id go through a card-details view of
 * that object, and the method itself is looked up through the session's service, so a context must
 * be set before PaymentMethod is read. Clone builds a fresh record holding either the bank fields
 * or the method fields and gives it the same context.
 */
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
            BankAccountFields,
            PaymentMethod,
            Invoice
        }

        /// <summary>
        /// New details holding only the chosen fields of these: the bank account, or the payment
        /// method with its card and notes (the method of the defaults given when these have none).
        /// </summary>
        public UIPaymentDetails Clone(PaymentDetailsServices fields, IPaymentDetails defaults = null)
        {
            var details = new Data.CardPaymentDetails();
            // Only BankAccountFields copies the bank details; PaymentMethod and Invoice both take
            // the other branch.
            if (fields == PaymentDetailsServices.BankAccountFields)
            {
                details.BankDetails = BusinessObject.BankDetails;
            }
            else
            {
                // Own id 0 with defaults of id 5 gives 5; with no defaults it stays 0.
                details.PaymentMethodId = BusinessObject.PaymentMethodId != 0 ? BusinessObject.PaymentMethodId : defaults?.PaymentMethodId ?? 0;
                details.CardName = CardDetails.CardName;
                details.CardNumber = CardDetails.CardNumber;
                details.Notes = CardDetails.Notes;
            }
            var copy = new UIPaymentDetails(details);
            // The copy shares this session, so its PaymentMethod lookup can reach the service.
            copy.SetContext(Context);
            return copy;
        }

        public int PaymentMethodId
        {
            get { return BusinessObject.PaymentMethodId; }
            // PaymentMethod is read from the same id, so both notices are raised.
            set { BusinessObject.PaymentMethodId = value; OnPropertyChanged(nameof(PaymentMethodId)); OnPropertyChanged(nameof(PaymentMethod)); }
        }

        public IBankingDetails BankDetails => BusinessObject.BankDetails;

        /// <summary>
        /// Needs the wrapped details to also be card payment details; the cast throws otherwise.
        /// </summary>
        private ICardPaymentDetails CardDetails => (ICardPaymentDetails)BusinessObject;

        /// <summary>The stored method of the details; null when none is chosen.</summary>
        public UIPaymentMethod PaymentMethod
        {
            get
            {
                var id = CardDetails.PaymentMethodId;
                // An id of 0 or below means none is chosen and skips the service call.
                return id > 0 ? BuildUIObject<IPaymentMethod, UIPaymentMethod>(Context.CreateService<IPaymentMethodService>().GetItemById(id)) : null;
            }
            // Clearing the method with null stores 0.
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
            // The two enums are converted by their underlying numbers, so their values must match.
            get { return (UIDocumentAction)BusinessObject.RemittanceMethod; }
            set { BusinessObject.RemittanceMethod = (DocumentAction)value; OnPropertyChanged(nameof(RemittanceMethod)); }
        }
    }
}
