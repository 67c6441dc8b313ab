namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Ways to confirm an activated company file, and how the confirmation wizard was left.</summary>
    public enum ConfirmationOptions
    {
        ConfirmOnline,
        Phone,
        PinCode,
        LoadLicenceFile,
        Lok,
        Cancel,
        Yes,
        No,
        ContinueEval,
        OfflineActivation,
        Cancelled = Cancel,
    }
}
