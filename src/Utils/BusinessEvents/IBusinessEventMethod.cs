/*
 * Declares a way to show a business event view for an event id in a UI context.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents
{
    using VALNEVIK.Huxley.UI.API.Base;

    public interface IBusinessEventMethod
    {
        void ShowUIViewBusinessEvent(IUIContext context, int businessEventId);
    }
}
