/*
 * Holds a sale quote with two template references, reset parameters, template edit mode, next ids,
 * a freight tax code id, activity slips, line activities and custom email content.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SaleQuoteContainer : ISaleQuoteContainer
    {
        /// <summary>
        /// Nullable, so null is kept apart from false.
        /// </summary>
        public bool? IsMultiLocationExists { get; set; }
        public ISaleQuote SaleQuote { get; set; }
        /// <summary>
        /// SaleQuoteTemplate and TemplateOfEditTemplateSource are independent slots and may hold
        /// different objects.
        /// </summary>
        public ISaleQuoteTemplate SaleQuoteTemplate { get; set; }
        public ISaleQuoteTemplate TemplateOfEditTemplateSource { get; set; }
        public ISaleQuoteResetParameters ResetParameters { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public string NextSaleQuoteId { get; set; }
        public string NextMiscSaleQuoteId { get; set; }
        public int FreightTaxCodeId { get; set; }
        public IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        public IEnumerable<IActivity> LineActivities { get; set; }
        public ICustomEmailContent CustomEmailContent { get; set; }
    }
}
