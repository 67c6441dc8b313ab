namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Where the activation wizard was opened from.</summary>
    public enum ActivateLaterOptions
    {
        CompanyFileOpenCommand,
        HelpMenu
    }
}
