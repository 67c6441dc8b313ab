namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Whether timesheets are kept in step with activity slips.</summary>
    public enum PreferencesUseTimesheetsAction
    {
        DoNotSynchronise,
        Synchronise
    }
}
