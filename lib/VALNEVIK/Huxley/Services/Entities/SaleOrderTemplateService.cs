/*
 * Sales order templates hold what Database.Copy returns for an order as their event. An order is
 * checked for use as a template with SaleRules.Check, measured against all saved orders, the same
 * check that saving an order runs.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SaleOrderTemplateService : EventTemplateService<ISaleOrderTemplate, SaleOrderTemplate, ISaleOrder>, ISaleOrderTemplateService
    {
        public SaleOrderTemplateService(CompanyFileDatabase database) : base(database)
        {
        }

        public void CopyEventToTemplate(ISaleOrder evt, ISaleOrderTemplate template)
        {
            ((SaleOrderTemplate)template).Event = Database.Copy(evt);
        }

        public IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleOrder evt)
        {
            // The check runs on a Database.Copy of the order, and ToList runs every check now
            // instead of when the caller enumerates.
            return SaleRules.Check(Database, (SaleOrder)Database.Copy(evt), Database.Table<SaleOrder>()).ToList();
        }
    }
}
