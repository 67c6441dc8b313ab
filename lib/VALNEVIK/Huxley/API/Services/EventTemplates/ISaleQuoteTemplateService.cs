using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ISaleQuoteTemplateService : IEventTemplateService<ISaleQuoteTemplate, ISaleQuote>
    {
        ISaleQuote CreateEventFromTemplate(ISaleQuoteTemplate template);
    }
}
