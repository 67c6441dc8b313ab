/*
 * Builds cash payment templates from events and events from templates. It fetches a template by
 * id, validates one, and updates a template by action id from a payment event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    public interface ICashPaymentEventTemplateService : IEventTemplateService<ICashPaymentEventTemplate, ICashPaymentEvent>
    {
        ICashPaymentEventTemplate GetItemById(int id);
        ICashPaymentEventTemplate CreateTemplateFromEvent(ICashPaymentEvent cashPaymentEvent);
        IEnumerable<IValidationResult> Validate(ICashPaymentEventTemplate template);
        ICashPaymentEvent CreateEventFromTemplate(ICashPaymentEventTemplate template);
        /// <summary>
        /// The template is picked by an action id, and the new content comes from a payment event
        /// rather than a template object.
        /// </summary>
        void UpdateTemplate(int actionId, ICashPaymentEvent cashPaymentEvent);
    }
}
