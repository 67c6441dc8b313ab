/*
 * Shows a payment method's id, description and type as read-only values read from its summary.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPaymentMethodSummary : UIObject<IPaymentMethodSummary>
    {
        public UIPaymentMethodSummary()
        {
        }

        public UIPaymentMethodSummary(IPaymentMethodSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string Description => BusinessObject.Description;
        public PaymentType MethodType => BusinessObject.MethodType;
    }
}
