namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Which of the three custom lists of a kind.</summary>
    public enum CustomListIndexType
    {
        First,
        Second,
        Third,
    }
}
