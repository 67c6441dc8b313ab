namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The tabs of the preferences window.</summary>
    public enum PreferencesTabOptions
    {
        System,
        Windows,
        Security,
        Reports,
        Banking,
        Sales,
        Purchases,
        Company,
    }
}
