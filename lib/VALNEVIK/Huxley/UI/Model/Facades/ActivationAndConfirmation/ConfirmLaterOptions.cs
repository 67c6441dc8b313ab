namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Where the confirmation wizard was opened from, and whether it may be put off.</summary>
    public enum ConfirmLaterOptions
    {
        CompanyFileOpenCommand,
        HelpMenu,
        ConfirmLaterOnly,
        ConfirmOnly,
        Force = ConfirmOnly,
        Postpone = ConfirmLaterOnly,
        ForcedConfirmation = ConfirmOnly,
        Later = ConfirmLaterOnly
    }
}
