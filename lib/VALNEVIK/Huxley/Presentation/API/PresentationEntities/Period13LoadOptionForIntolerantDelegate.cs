namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Whether year-end adjustment lines are kept whatever their flag (All) or only when their flag matches (IncludedOnly).</summary>
    public enum Period13LoadOptionForIntolerantDelegate
    {
        All,
        IncludedOnly
    }
}
