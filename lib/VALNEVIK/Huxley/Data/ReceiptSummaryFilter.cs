/*
 * Filter for receipt summaries: a required date range and a form template name.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ReceiptSummaryFilter : IReceiptSummaryFilter
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string FormTemplateName { get; set; }
    }
}
