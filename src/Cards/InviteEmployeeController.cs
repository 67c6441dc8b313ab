/*
 * Adds no behaviour of its own: both constructors only pass through to
 * EmployeeSelfOnboardingControllerBase, one with an injected IMessageBoxAlert.
 */
using VALNEVIK.Huxley.UI.Controllers.FlareOnboarding;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class InviteEmployeeController : EmployeeSelfOnboardingControllerBase
    {
        public InviteEmployeeController()
        {
        }

        public InviteEmployeeController(IMessageBoxAlert messageBoxAlert)
            : base(messageBoxAlert)
        {
        }
    }
}
