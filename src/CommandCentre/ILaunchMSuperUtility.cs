/*
 * Launch actions for super features, plus a registration status query. Of the launch methods,
 * CheckandLaunchSuper and LaunchManagePaymentsList return a bool.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    public interface ILaunchMSuperUtility
    {
        bool CheckandLaunchSuper();
	    LiveSuperServiceRegisterStatus GetSuperRegistrationStatus();
        void LaunchSuper();
        bool LaunchManagePaymentsList();
        void LaunchSmsfLearnMore();
        void LaunchInactiveEsaLearnMore();
    }
}
