using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which sales are listed to print: the kind (none when blank), their period and the forms chosen.</summary>
    public interface IInvoiceSummaryFilter
    {
        SalesTypesDetailed? SalesTypesDetailed { get; set; }
        DateTime FromDate { get; set; }
        DateTime ToDate { get; set; }
        string FormTemplateName { get; set; }
    }
}
