// Stand-in for the online payments registration service, which can't be reached here: it knows
// no company file, so no file has a registration, with no tap-to-pay application and no
// online payment method set as the merchant default, and card surcharging not signed up for.
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class OnlineRegistration : IUIOnlineRegistration
    {
        public OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus => OnlinePaymentsRegistrationStatus.None;

        public T2pApplicationStatusType T2pApplicationStatus => T2pApplicationStatusType.None;

        public bool OipMerchantDefault => false;

        public bool OipBpayMerchantDefault => false;

        public CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus => CustomerPaymentSurchargingRegistrationStatus.NotRegistered;
    }
}
