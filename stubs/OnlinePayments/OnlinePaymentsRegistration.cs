// Stands in for the online payments service's record of the company file's registration. No
// company file is registered with it here.
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.Stubs
{
    public class OnlinePaymentsRegistration : IUIOnlineRegistration
    {
        public OnlinePaymentsRegistrationStatus OnlinePaymentsRegistrationStatus => OnlinePaymentsRegistrationStatus.NotRegistered;

        public T2pApplicationStatusType T2pApplicationStatus => T2pApplicationStatusType.None;
    }
}
