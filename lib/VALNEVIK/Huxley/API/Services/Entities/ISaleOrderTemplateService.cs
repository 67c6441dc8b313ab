using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ISaleOrderTemplateService : IEventTemplateService<ISaleOrderTemplate, ISaleOrder>
    {
        ISaleOrder CreateEventFromTemplate(ISaleOrderTemplate template);
        /// <summary>Puts a copy of the sale in the template, replacing what it kept.</summary>
        void CopyEventToTemplate(ISaleOrder evt, ISaleOrderTemplate template);
        /// <summary>What is wrong with the sale as a template's sale: the checks a sale of its kind gets when recorded.</summary>
        IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleOrder evt);
    }
}
