namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>What happens when a transaction is saved without a category while categories are tracked.</summary>
    public enum PreferencesUseCategoryTrackingAction
    {
        Warn,
        Require
    }
}
