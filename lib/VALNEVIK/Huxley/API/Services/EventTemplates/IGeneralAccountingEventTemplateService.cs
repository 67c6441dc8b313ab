/*
 * Builds general accounting templates from events and events from templates, and validates
 * templates. It fetches a template by action id or by id, and updates one by action id from an
 * event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface IGeneralAccountingEventTemplateService : IEventTemplateService<IGeneralAccountingEventTemplate, IGeneralAccountingEvent>
    {
        /// <summary>
        /// GetTemplate looks a template up by action id, while GetItemById uses the template id;
        /// both return a template.
        /// </summary>
        IGeneralAccountingEventTemplate GetTemplate(int actionId);
        IGeneralAccountingEventTemplate CreateTemplateFromEvent(IGeneralAccountingEvent generalAccountingEvent);
        IEnumerable<IValidationResult> Validate(IGeneralAccountingEventTemplate template);
        /// <summary>
        /// The template is picked by an action id, and the new content comes from a general
        /// accounting event.
        /// </summary>
        void UpdateTemplate(int actionId, IGeneralAccountingEvent generalAccountingEvent);
        IGeneralAccountingEventTemplate GetItemById(int id);
        IGeneralAccountingEvent CreateEventFromTemplate(IGeneralAccountingEventTemplate template);
    }
}
