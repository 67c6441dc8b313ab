/*
 * Binds the confirmation wizard to a ConfirmationSettings object, which is the only store of its
 * values: each property reads straight from the wrapped object, writes straight to it and then
 * raises a property change under its own name. When an object is handed in, the caller and this
 * facade share it and see each other's writes, but writes made directly on that object raise no
 * change here. No property is checked or compared with the old value, so the same value written
 * twice raises two changes, and any combination of option, codes and product code can be stored.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    public class UIConfirmationSettings : UIObject<ConfirmationSettings>
    {
        /// <summary>
        /// With no argument a fresh ConfirmationSettings is wrapped, so flags read false,
        /// RemainingDays 0, strings null and both enums their default value until set.
        /// </summary>
        public UIConfirmationSettings() : base(new ConfirmationSettings())
        {
        }

        public UIConfirmationSettings(ConfirmationSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// The write goes to the wrapped object before the change is raised, so a listener reading
        /// ConfirmationOption back gets the new value.
        /// </summary>
        public ConfirmationOptions ConfirmationOption
        {
            get { return BusinessObject.ConfirmationOption; }
            set
            {
                BusinessObject.ConfirmationOption = value;
                OnPropertyChanged(nameof(ConfirmationOption));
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

        public string DataFileId
        {
            get { return BusinessObject.DataFileId; }
            set
            {
                BusinessObject.DataFileId = value;
                OnPropertyChanged(nameof(DataFileId));
            }
        }

        public string ConfirmationCode
        {
            get { return BusinessObject.ConfirmationCode; }
            set
            {
                BusinessObject.ConfirmationCode = value;
                OnPropertyChanged(nameof(ConfirmationCode));
            }
        }

        /// <summary>
        /// Stored as given, with no check that it differs from or relates to any current product
        /// level.
        /// </summary>
        public ProductCode RequestedProductCode
        {
            get { return BusinessObject.RequestedProductCode; }
            set
            {
                BusinessObject.RequestedProductCode = value;
                OnPropertyChanged(nameof(RequestedProductCode));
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

        public bool UseConfirmationCodeWhenConfirmByPhone
        {
            get { return BusinessObject.UseConfirmationCodeWhenConfirmByPhone; }
            set
            {
                BusinessObject.UseConfirmationCodeWhenConfirmByPhone = value;
                OnPropertyChanged(nameof(UseConfirmationCodeWhenConfirmByPhone));
            }
        }
    }
}
