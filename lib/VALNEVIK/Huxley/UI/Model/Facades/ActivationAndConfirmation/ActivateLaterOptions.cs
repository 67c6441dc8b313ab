namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Where the activation wizard was opened from, and what it offers instead of activating now.</summary>
    public enum ActivateLaterOptions
    {
        CompanyFileOpenCommand,
        HelpMenu,
        ActivateLaterOnly,
        ReadOnlyOnly,
        Force = ReadOnlyOnly,
        Postpone = ActivateLaterOnly,
        ForcedActivation = ReadOnlyOnly,
        Later = ActivateLaterOnly
    }
}
