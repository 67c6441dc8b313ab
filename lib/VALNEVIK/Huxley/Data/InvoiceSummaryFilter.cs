/*
 * Criteria for listing invoice summaries: a date range, an optional detailed sales type, and a
 * form template name.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class InvoiceSummaryFilter : IInvoiceSummaryFilter
    {
        public SalesTypesDetailed? SalesTypesDetailed { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string FormTemplateName { get; set; }
    }
}
