using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ISaleOrderTemplateService : IEventTemplateService<ISaleOrderTemplate, ISaleOrder>
    {
        ISaleOrder CreateEventFromTemplate(ISaleOrderTemplate template);
    }
}
