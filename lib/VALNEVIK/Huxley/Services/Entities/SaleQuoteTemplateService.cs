using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SaleQuoteTemplateService : EventTemplateService<ISaleQuoteTemplate, SaleQuoteTemplate, ISaleQuote>, ISaleQuoteTemplateService
    {
        public SaleQuoteTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
