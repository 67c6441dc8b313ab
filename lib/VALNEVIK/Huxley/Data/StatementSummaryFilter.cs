/*
 * A filter for a statement summary: an optional statement type and card, a date range and a form
 * template name.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class StatementSummaryFilter : IStatementSummaryFilter
    {
        public StatementTypeFilter? StatementType { get; set; }
        public int? CardId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string FormTemplateName { get; set; }
    }
}
