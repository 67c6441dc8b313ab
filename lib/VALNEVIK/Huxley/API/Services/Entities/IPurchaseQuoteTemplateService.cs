/*
 * Turns a purchase quote template into a new quote and copies an existing quote's content into a
 * given template.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IPurchaseQuoteTemplateService : IEventTemplateService<IPurchaseQuoteTemplate, IPurchaseQuote>
    {
        IPurchaseQuote CreateEventFromTemplate(IPurchaseQuoteTemplate template);
        void CopyEventToTemplate(IPurchaseQuote businessEvent, IPurchaseQuoteTemplate template);
    }
}
