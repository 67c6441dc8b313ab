/*
 * Plain holder of the activation wizard's answers, with no logic or checks of its own;
 * UIActivationSettings wraps one and reads and writes every property straight through to it.
 */
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    /// <summary>The choices made in the activation wizard.</summary>
    public class ActivationSettings
    {
        public ActivationOptions ActivationOption { get; set; }
        public bool AutomaticConfirmation { get; set; }
        public string SerialNumber { get; set; }
        public int RemainingDays { get; set; }
        public bool ShowProgressBar { get; set; }
        public string Loken { get; set; }
        public string LokenFilePath { get; set; }
    }
}
