using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ISaleEventTemplateService : IEventTemplateService<ISaleEventTemplate, ISaleEvent>
    {
        ISaleEvent CreateEventFromTemplate(ISaleEventTemplate template);
    }
}
