// Stand-in for the merchant configuration the online payments service keeps, which can't be
// reached here: it sets no invoice sharing controls and no grace period, and card surcharging is
// not signed up for.
using System;
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.OnlinePayments
{
    public class MerchantConfiguration : IInvoiceControls
    {
        public DateTime? GracePeriodEndDate => null;

        public bool? ShareEmail => null;

        public bool? ShareLink => null;

        public ControlFlow ControlFlow => ControlFlow.ServicePreference;

        public CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus => CustomerPaymentSurchargingRegistrationStatus.NotRegistered;
    }
}
