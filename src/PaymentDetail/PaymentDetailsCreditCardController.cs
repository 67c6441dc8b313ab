/*
 * A base controller that only carries a settable card payment details record.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail;

namespace VALNEVIK.Huxley.UI.Controllers.PaymentDetail
{
    public class PaymentDetailsCreditCardController : BaseController
    {
        public UICardPaymentDetails DataRecord { get; set; }
    }
}
