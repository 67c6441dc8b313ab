/*
 * Sale templates hold what Database.Copy returns for a sale as their event. A sale can be checked
 * for use as a template with the same SaleRules.Check that invoices pass when saved, measured
 * against the saved invoices.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class SaleEventTemplateService : EventTemplateService<ISaleEventTemplate, SaleEventTemplate, ISaleEvent>, ISaleEventTemplateService
    {
        public SaleEventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }

        public void CopyEventToTemplate(ISaleEvent evt, ISaleEventTemplate template)
        {
            ((SaleEventTemplate)template).Event = Database.Copy(evt);
        }

        public IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleEvent evt)
        {
            // The check runs on a Database.Copy of the sale, and ToList runs every check now
            // rather than when the caller enumerates.
            return SaleRules.Check(Database, (SaleEvent)Database.Copy(evt), Database.Table<SaleEvent>()).ToList();
        }
    }
}
