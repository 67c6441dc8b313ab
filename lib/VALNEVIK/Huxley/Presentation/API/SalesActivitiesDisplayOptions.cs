namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Whether sales activities show totals or how many there are.</summary>
    public enum SalesActivitiesDisplayOptions
    {
        Amount,
        Count
    }
}
