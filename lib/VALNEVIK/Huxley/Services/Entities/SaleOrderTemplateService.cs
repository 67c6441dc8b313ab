using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SaleOrderTemplateService : EventTemplateService<ISaleOrderTemplate, SaleOrderTemplate, ISaleOrder>, ISaleOrderTemplateService
    {
        public SaleOrderTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
