/*
 * Turns a purchase order template into a new order and copies an existing order's content into a
 * given template.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IPurchaseOrderTemplateService : IEventTemplateService<IPurchaseOrderTemplate, IPurchaseOrder>
    {
        IPurchaseOrder CreateEventFromTemplate(IPurchaseOrderTemplate template);
        void CopyEventToTemplate(IPurchaseOrder businessEvent, IPurchaseOrderTemplate template);
    }
}
