namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The purchase orders asked for, the form to print them on and the copies of each.</summary>
    public interface IPurchaseSummaryFilter
    {
        PurchaseType? PurchaseType { get; set; }
        string FormTemplateName { get; set; }
        int NoOfCopies { get; set; }
    }
}
