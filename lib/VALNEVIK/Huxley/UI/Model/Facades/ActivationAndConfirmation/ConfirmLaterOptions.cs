namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Where the confirmation wizard was opened from.</summary>
    public enum ConfirmLaterOptions
    {
        CompanyFileOpenCommand,
        HelpMenu
    }
}
