/*
 * Read-only online payments registration state: the overall status, the T2p application status,
 * the two Oip merchant default flags and the surcharging registration status, which IUIContext
 * also exposes directly.
 */
using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The company file's registration with online payments.</summary>
    public interface IUIOnlineRegistration
    {
        OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus { get; }
        T2pApplicationStatusType T2pApplicationStatus { get; }
        bool OipMerchantDefault { get; }
        bool OipBpayMerchantDefault { get; }
        CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus { get; }
    }
}
