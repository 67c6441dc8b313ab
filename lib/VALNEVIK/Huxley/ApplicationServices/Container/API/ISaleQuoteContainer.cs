/*
 * Extends the sale container with the quote, its template, reset parameters, next quote ids for
 * the regular and miscellaneous cases, a freight tax code, time billing slips, line activities and
 * custom email content.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A quote being entered or changed.</summary>
    public interface ISaleQuoteContainer : ISaleContainer
    {
        ISaleQuote SaleQuote { get; set; }
        ISaleQuoteTemplate SaleQuoteTemplate { get; set; }
        /// <summary>
        /// A second template reference held beside SaleQuoteTemplate; the two are set independently
        /// and may differ.
        /// </summary>
        ISaleQuoteTemplate TemplateOfEditTemplateSource { get; set; }
        ISaleQuoteResetParameters ResetParameters { get; set; }
        bool IsInEditTemplateMode { get; set; }
        string NextSaleQuoteId { get; set; }
        string NextMiscSaleQuoteId { get; set; }
        int FreightTaxCodeId { get; set; }
        IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        IEnumerable<IActivity> LineActivities { get; set; }
        ICustomEmailContent CustomEmailContent { get; set; }
    }
}
