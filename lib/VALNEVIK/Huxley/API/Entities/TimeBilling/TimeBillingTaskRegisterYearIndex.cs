namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>A financial year counted from the current one.</summary>
    public enum TimeBillingTaskRegisterYearIndex
    {
        Previous = -1,
        Current = 0
    }
}
