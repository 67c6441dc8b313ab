using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which customers' statements are listed: the kind (none when blank), one customer or all, the statement date and the form.</summary>
    public interface IStatementSummaryFilter
    {
        StatementTypeFilter? StatementType { get; set; }
        int? CardId { get; set; }
        DateTime FromDate { get; set; }
        DateTime ToDate { get; set; }
        string FormTemplateName { get; set; }
    }
}
