namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Whether transactions must name a category: not at all, with a warning, or before they can be recorded.</summary>
    public enum PreferencesUseCategoryTrackingAction
    {
        Off,
        Warn,
        Warning = Warn,
        Required,
        Require = Required,
        YesRequired = Required,
        TransFinal = Required,
        NotAllowSavingTransactionsWithoutCategoryTracking = Required
    }
}
