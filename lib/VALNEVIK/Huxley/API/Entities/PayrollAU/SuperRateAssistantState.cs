namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>What the user did with the super rate change assistant.</summary>
    public enum SuperRateAssistantState
    {
        NotRun,
        Ignored
    }
}
