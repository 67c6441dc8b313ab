/*
 * A base controller that only carries a settable bank payment detail record.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail;

namespace VALNEVIK.Huxley.UI.Controllers.PaymentDetail
{
    public class PaymentDetailsBankController : BaseController
    {
        public UIBankPaymentDetail DataRecord { get; set; }
    }
}
