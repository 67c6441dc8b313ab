/*
 * Reports read-only only when the controller has a context and that context confirms it; a missing
 * context gives false.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Controller
{
  public static class ControllerExtensionMethods
  {
    public static bool VerifyReadOnlyStatus(this IController controller)
    {
      return controller.Context != null && controller.Context.VerifyReadOnlyStatus();
    }
  }
}
