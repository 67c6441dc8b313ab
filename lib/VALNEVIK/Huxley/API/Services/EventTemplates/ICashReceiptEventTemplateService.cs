/*
 * Builds cash receipt templates from events and events from templates. It fetches a template by
 * id, validates one, and updates a template by action id from a receipt event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ICashReceiptEventTemplateService : IEventTemplateService<ICashReceiptEventTemplate, ICashReceiptEvent>
    {
        ICashReceiptEventTemplate GetItemById(int id);
        ICashReceiptEventTemplate CreateTemplateFromEvent(ICashReceiptEvent cashReceiptEvent);
        IEnumerable<IValidationResult> Validate(ICashReceiptEventTemplate template);
        ICashReceiptEvent CreateEventFromTemplate(ICashReceiptEventTemplate template);
        /// <summary>
        /// The template is picked by an action id, and the new content comes from a receipt event
        /// rather than a template object.
        /// </summary>
        void UpdateTemplate(int actionId, ICashReceiptEvent cashReceiptEvent);
    }
}
