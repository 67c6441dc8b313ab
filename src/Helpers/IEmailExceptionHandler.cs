/*
 * Handles a live services exception; includingSmsMessage defaults to false.
 */
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IEmailExceptionHandler
    {
        void Handle(HuxleyLiveServicesException exception, bool includingSmsMessage = false);
    }
}
