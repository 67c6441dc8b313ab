using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SaleEventTemplateService : EventTemplateService<ISaleEventTemplate, SaleEventTemplate, ISaleEvent>, ISaleEventTemplateService
    {
        public SaleEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
