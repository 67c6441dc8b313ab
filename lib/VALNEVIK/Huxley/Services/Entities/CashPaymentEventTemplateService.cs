using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CashPaymentEventTemplateService : EventTemplateService<ICashPaymentEventTemplate, CashPaymentEventTemplate, ICashPaymentEvent>, ICashPaymentEventTemplateService
    {
        public CashPaymentEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
