namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Whether a business event's bank line has been approved as a bank feed match.</summary>
    public enum BusinessEventApprovedReconciledStatus
    {
        None,
        ApprovedMatch
    }
}
