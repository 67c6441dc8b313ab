namespace VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant
{
    /// <summary>Where the online check of a serial number stands.</summary>
    public enum SerialNumberValidationResult
    {
        NotValidate,
        Validating,
        Valid,
        Invalid
    }
}
