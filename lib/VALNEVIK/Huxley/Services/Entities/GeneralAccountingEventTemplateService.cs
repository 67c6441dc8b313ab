using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class GeneralAccountingEventTemplateService : EventTemplateService<IGeneralAccountingEventTemplate, GeneralAccountingEventTemplate, IGeneralAccountingEvent>, IGeneralAccountingEventTemplateService
    {
        public GeneralAccountingEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
