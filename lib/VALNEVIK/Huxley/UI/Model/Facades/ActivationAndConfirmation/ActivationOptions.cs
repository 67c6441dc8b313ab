namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Ways to activate a company file, and how the activation wizard was left.</summary>
    public enum ActivationOptions
    {
        Online,
        Phone,
        PinCode,
        LoadLicenceFile,
        Lok,
        ActivateLater,
        Cancel,
        Yes,
        No,
        ContinueEval,
        OfflineActivation,
    }
}
