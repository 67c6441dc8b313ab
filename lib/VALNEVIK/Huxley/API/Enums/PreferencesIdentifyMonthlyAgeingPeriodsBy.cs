namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Whether monthly ageing periods are counted by calendar month or by month number.</summary>
    public enum PreferencesIdentifyMonthlyAgeingPeriodsBy
    {
        MonthNumber,
        Month,
    }
}
