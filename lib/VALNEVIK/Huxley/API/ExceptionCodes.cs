namespace VALNEVIK.Huxley.API
{
    /// <summary>The known causes of an application exception.</summary>
    public enum ExceptionCodes
    {
        Unknown,
        DailyUpkeepRequired,
        UnrecognizedDefaultAccountType
    }
}
