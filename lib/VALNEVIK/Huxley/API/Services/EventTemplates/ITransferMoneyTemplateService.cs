/*
 * Works on transfer money templates found by action id: fetches one, checks it into a sequence of
 * validation results, builds an event from it, or overwrites the stored template with an event's
 * values.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ITransferMoneyTemplateService : IEventTemplateService<ITransferMoneyEventTemplate, ITransferMoneyEvent>
    {
        ITransferMoneyEvent CreateEventFromTemplate(ITransferMoneyEventTemplate template);
        ITransferMoneyEventTemplate GetTemplate(int actionId);
        IEnumerable<IValidationResult> Validate(ITransferMoneyEventTemplate template);
        void UpdateTemplate(int actionId, ITransferMoneyEvent transferMoneyEvent);
    }
}
