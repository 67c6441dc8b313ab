namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>The serial number wizard's old and new serial numbers and how it ended.</summary>
    public class ChangeSerialNumberSettings
    {
        public string OldSerialNumber { get; set; }
        public string SerialNumber { get; set; }
        public ChangeSerialNumberReturnStatus ReturnStatus { get; set; }
    }
}
