using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ITransferMoneyTemplateService : IBusinessObjectService<ITransferMoneyEventTemplate>
    {
        ITransferMoneyEvent CreateEventFromTemplate(ITransferMoneyEventTemplate template);
        ITransferMoneyEventTemplate GetTemplate(int actionId);
        ITransferMoneyEventTemplate CreateTemplateFromEvent(ITransferMoneyEvent transferMoneyEvent);
        IEnumerable<IValidationResult> Validate(ITransferMoneyEventTemplate template);
        void UpdateTemplate(int actionId, ITransferMoneyEvent transferMoneyEvent);
    }
}
