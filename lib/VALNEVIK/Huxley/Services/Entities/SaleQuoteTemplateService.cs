/*
 * Sale quote templates hold what Database.Copy returns for a quote as their event. A quote is
 * checked for use as a template with SaleRules.Check against all saved quotes, as saving a quote
 * does.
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
    public class SaleQuoteTemplateService : EventTemplateService<ISaleQuoteTemplate, SaleQuoteTemplate, ISaleQuote>, ISaleQuoteTemplateService
    {
        public SaleQuoteTemplateService(CompanyFileDatabase database) : base(database)
        {
        }

        public void CopyEventToTemplate(ISaleQuote evt, ISaleQuoteTemplate template)
        {
            ((SaleQuoteTemplate)template).Event = Database.Copy(evt);
        }

        public IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleQuote evt)
        {
            // The check runs on a Database.Copy of the quote, and ToList runs every check now
            // instead of lazily.
            return SaleRules.Check(Database, (SaleQuote)Database.Copy(evt), Database.Table<SaleQuote>()).ToList();
        }
    }
}
