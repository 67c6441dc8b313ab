using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CashReceiptEventTemplateService : EventTemplateService<ICashReceiptEventTemplate, CashReceiptEventTemplate, ICashReceiptEvent>, ICashReceiptEventTemplateService
    {
        public CashReceiptEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
