/*
 * Facade for the customer picked on the sales screen. It wraps only the card lookup and fetches
 * the full customer from the context when first needed, then reads the selling details, terms and
 * payment details from that customer. Terms are wrapped afresh on each read.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The customer chosen on the sales screen: what their sales take by default, read from their card.</summary>
    public class UIEnterSalesCustomer : UIObject<ICardLookup>
    {
        private ICustomer _card;

        public UIEnterSalesCustomer()
        {
        }

        public UIEnterSalesCustomer(ICardLookup card) : base(card)
        {
        }

        public int Id => BusinessObject.Id;

        private ICustomer Card
        {
            get
            {
                // While no customer is held, each read asks the context again; once one is found
                // it is kept.
                if (_card == null && Context != null)
                {
                    Context.TryGetReferenceObject(Id, out _card);
                }
                return _card;
            }
        }

        public ICustomerSellingDetailsLookup SellingDetails => Card?.SellingDetails as ICustomerSellingDetailsLookup;

        public UITerm Terms
        {
            get
            {
                if (!(Card?.SellingDetails?.CreditTerms is ITerm term))
                {
                    return null;
                }
                var terms = new UITerm(term);
                terms.SetContext(Context);
                return terms;
            }
        }

        /// <summary>
        /// Returns Terms as its base type.
        /// </summary>
        public UICreditTerms CreditTerms => Terms;

        public UIPaymentDetails PaymentDetails => BuildUIObject<VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails, UIPaymentDetails>(Card?.PaymentDetails);

        /// <summary>Whether the customer has quotes or open orders.</summary>
        public bool IsExistingSalesQuoteOrders => Context.CreateService<IPresentationSalesService>().GetSaleOrderAndQuoteSummary(Id, null, null).Any();
    }
}
