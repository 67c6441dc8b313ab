namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>How the serial number wizard ended.</summary>
    public enum ChangeSerialNumberReturnStatus
    {
        None,
        Cancel,
        SerialNumberChanged,
        GoOnlineToChangeProductLevel
    }
}
