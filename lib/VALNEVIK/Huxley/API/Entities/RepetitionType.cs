namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How long a recurring transaction goes on.</summary>
    public enum RepetitionType
    {
        ContinueIndefinitely,
        ContinueUntilThisDate,
        PerformThisNoOfTimes
    }
}
