/*
 * Stores purchase event templates, keyed to purchase events, leaving all storing and template work
 * to the generic event template service over the company file database.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class PurchaseEventTemplateService : EventTemplateService<IPurchaseEventTemplate, PurchaseEventTemplate, IPurchaseEvent>, IPurchaseEventTemplateService
    {
        public PurchaseEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
