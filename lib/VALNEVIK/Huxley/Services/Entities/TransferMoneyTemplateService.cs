using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class TransferMoneyTemplateService : EventTemplateService<ITransferMoneyEventTemplate, TransferMoneyEventTemplate, ITransferMoneyEvent>, ITransferMoneyTemplateService
    {
        public TransferMoneyTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
