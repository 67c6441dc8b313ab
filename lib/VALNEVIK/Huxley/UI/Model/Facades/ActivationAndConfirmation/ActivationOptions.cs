namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>Ways to activate a company file.</summary>
    public enum ActivationOptions
    {
        Online,
        Phone,
        PinCode,
        LoadLicenceFile,
        Lok
    }
}
