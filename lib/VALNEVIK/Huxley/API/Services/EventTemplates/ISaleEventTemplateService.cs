using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ISaleEventTemplateService : IEventTemplateService<ISaleEventTemplate, ISaleEvent>
    {
        ISaleEvent CreateEventFromTemplate(ISaleEventTemplate template);
        /// <summary>Puts a copy of the sale in the template, replacing what it kept.</summary>
        void CopyEventToTemplate(ISaleEvent evt, ISaleEventTemplate template);
        /// <summary>What is wrong with the sale as a template's sale: the checks a sale of its kind gets when recorded.</summary>
        IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleEvent evt);
    }
}
