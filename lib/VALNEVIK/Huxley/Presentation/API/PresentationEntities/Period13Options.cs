namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which year-end adjustment (period 13) lines a journal search returns besides the ordinary lines.</summary>
    public enum Period13Options
    {
        IncludeCurrentYear,
        IncludeHistoricalYear,
        IncludeBoth,
        NoPeriod13,
        OnlyPeriod13,
        BigPictureYearEnd
    }
}
