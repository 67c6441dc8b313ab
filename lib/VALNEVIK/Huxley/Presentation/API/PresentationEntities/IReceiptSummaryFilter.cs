using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which receipts are listed: those dated in the period, and the form they print on.</summary>
    public interface IReceiptSummaryFilter
    {
        DateTime FromDate { get; set; }
        DateTime ToDate { get; set; }
        string FormTemplateName { get; set; }
    }
}
