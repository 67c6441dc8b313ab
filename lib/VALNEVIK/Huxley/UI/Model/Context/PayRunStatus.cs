namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The pay run saved while it is being processed, if any.</summary>
    public class PayRunStatus
    {
        public int? SavedPayRunDocumentId { get; set; }
    }
}
