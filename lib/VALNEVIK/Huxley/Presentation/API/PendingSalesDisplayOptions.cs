namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Whether pending sales show their total or how many there are.</summary>
    public enum PendingSalesDisplayOptions
    {
        Amount,
        Count
    }
}
