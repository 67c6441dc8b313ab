/*
 * Builds a purchase event from a template, and copies an event's values back into a template, on
 * top of the shared template calls.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface IPurchaseEventTemplateService : IEventTemplateService<IPurchaseEventTemplate, IPurchaseEvent>
    {
        IPurchaseEvent CreateEventFromTemplate(IPurchaseEventTemplate template);
        void CopyEventToTemplate(IPurchaseEvent businessEvent, IPurchaseEventTemplate template);
    }
}
