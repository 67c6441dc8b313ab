/*
 * Stores purchase order templates, keyed to purchase orders, leaving all storing and template work
 * to the generic event template service over the company file database.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class PurchaseOrderTemplateService : EventTemplateService<IPurchaseOrderTemplate, PurchaseOrderTemplate, IPurchaseOrder>, IPurchaseOrderTemplateService
    {
        public PurchaseOrderTemplateService(CompanyFileDatabase database) : base(database)
        {
        }
    }
}
