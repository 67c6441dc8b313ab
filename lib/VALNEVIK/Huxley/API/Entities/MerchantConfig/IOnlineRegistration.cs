using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>The company file's online invoice payments registration.</summary>
    public interface IOnlineRegistration
    {
        OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus { get; }
        bool OipMerchantDefault { get; }
        bool OipBpayMerchantDefault { get; }
        CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus { get; }
    }
}
