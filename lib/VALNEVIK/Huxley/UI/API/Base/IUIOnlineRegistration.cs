using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The open company file's registration with the online payments service.</summary>
    public interface IUIOnlineRegistration
    {
        OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus { get; }
        T2pApplicationStatusType T2pApplicationStatus { get; }
        bool OipMerchantDefault { get; }
        bool OipBpayMerchantDefault { get; }
    }
}
