namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How the part of pay sent to an account is worked out.</summary>
    public enum AllocationType
    {
        Amount,
        Formula,
        Percent = Formula,
        Percentage = Formula
    }
}
