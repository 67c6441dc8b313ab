using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ITransferMoneyTemplateService : IBusinessObjectService<ITransferMoneyEventTemplate>
    {
        ITransferMoneyEvent CreateEventFromTemplate(ITransferMoneyEventTemplate template);
    }
}
