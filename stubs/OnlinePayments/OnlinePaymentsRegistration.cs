// Stand-in for the online payments (merchant) service, which can't be reached here. It knows no
// registration for the company file: online invoice payments are not set up, and it sets no
// invoice sharing controls or grace period, and card surcharging is not signed up for.
using System;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.OnlinePayments
{
    public class OnlinePaymentsRegistration : IOnlineRegistration, IInvoiceControls
    {
        public OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus => OnlinePaymentsRegistrationStatus.No;

        public bool OipMerchantDefault => false;

        public bool OipBpayMerchantDefault => false;

        public CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus => CustomerPaymentSurchargingRegistrationStatus.NotRegistered;

        public DateTime? GracePeriodEndDate => null;

        public bool? ShareEmail => null;

        public bool? ShareLink => null;

        public ControlFlow ControlFlow => ControlFlow.ServicePreference;
    }
}
