/*
 * Plain holder of the confirmation wizard's answers, with no logic or checks, so any combination
 * of values can be stored; UIConfirmationSettings wraps one and passes every read and write
 * straight through to it, raising a change for each write.
 */
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>The choices made in the confirmation wizard.</summary>
    public class ConfirmationSettings
    {
        public ConfirmationOptions ConfirmationOption { get; set; }
        public bool AutomaticConfirmation { get; set; }
        public string SerialNumber { get; set; }
        public int RemainingDays { get; set; }
        public string DataFileId { get; set; }
        public string ConfirmationCode { get; set; }
        public ProductCode RequestedProductCode { get; set; }
        public bool ShowProgressBar { get; set; }
        public string Loken { get; set; }
        public string LokenFilePath { get; set; }
        public bool UseConfirmationCodeWhenConfirmByPhone { get; set; }
    }
}
