namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Ways to confirm an activated company file.</summary>
    public enum ConfirmationOptions
    {
        ConfirmOnline,
        Phone,
        PinCode,
        LoadLicenceFile,
        Lok
    }
}
