/*
 * Binds the activation wizard to an ActivationSettings object, which is the only place the values
 * live: each property reads from it and writes to it, then raises a property change under the
 * property's own name. The wrapped object is either one handed in, so the caller and this facade
 * see the same values, or a fresh one. Writes are not compared with the old value, so setting the
 * same value still raises a change, while values changed directly on the wrapped object raise
 * nothing here.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    public class UIActivationSettings : UIObject<ActivationSettings>
    {
        /// <summary>
        /// With no argument the facade starts on new settings, so the enum reads its default, the
        /// flags false, RemainingDays 0 and the strings null until set.
        /// </summary>
        public UIActivationSettings() : base(new ActivationSettings())
        {
        }

        public UIActivationSettings(ActivationSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Each property below follows the same pattern: write through first, then notify, so a
        /// listener that reads the property back already sees the new value.
        /// </summary>
        public ActivationOptions ActivationOption
        {
            get { return BusinessObject.ActivationOption; }
            set
            {
                BusinessObject.ActivationOption = value;
                OnPropertyChanged(nameof(ActivationOption));
            }
        }

        public bool AutomaticConfirmation
        {
            get { return BusinessObject.AutomaticConfirmation; }
            set
            {
                BusinessObject.AutomaticConfirmation = value;
                OnPropertyChanged(nameof(AutomaticConfirmation));
            }
        }

        public string SerialNumber
        {
            get { return BusinessObject.SerialNumber; }
            set
            {
                BusinessObject.SerialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        public int RemainingDays
        {
            get { return BusinessObject.RemainingDays; }
            set
            {
                BusinessObject.RemainingDays = value;
                OnPropertyChanged(nameof(RemainingDays));
            }
        }

        public bool ShowProgressBar
        {
            get { return BusinessObject.ShowProgressBar; }
            set
            {
                BusinessObject.ShowProgressBar = value;
                OnPropertyChanged(nameof(ShowProgressBar));
            }
        }

        public string Loken
        {
            get { return BusinessObject.Loken; }
            set
            {
                BusinessObject.Loken = value;
                OnPropertyChanged(nameof(Loken));
            }
        }

        public string LokenFilePath
        {
            get { return BusinessObject.LokenFilePath; }
            set
            {
                BusinessObject.LokenFilePath = value;
                OnPropertyChanged(nameof(LokenFilePath));
            }
        }
    }
}
