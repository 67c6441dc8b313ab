namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A job kept for a customer card.</summary>
    public interface ICardJob : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsActive { get; }
        /// <summary>How far the job is done, 0 to 100.</summary>
        decimal PercentCompleted { get; }
    }
}
