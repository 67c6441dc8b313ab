/*
 * Binds the generic entity controller to the card service, the card entity and bank payment
 * details, adding no behaviour of its own.
 */
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.PaymentDetail;

namespace VALNEVIK.Huxley.UI.Controllers.PaymentDetail
{
    public class BankPaymentDetailsController : BaseControllerEntity<IIntCardService, Huxley.API.Entities.ICard, Huxley.API.ValueObjects.IBankPaymentDetails, UIBankPaymentDetailList, UIBankPaymentDetail>
    {
    }
}
