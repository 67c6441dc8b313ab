using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    public class UIChangeSerialNumberSettings : UIObject<ChangeSerialNumberSettings>
    {
        public UIChangeSerialNumberSettings() : base(new ChangeSerialNumberSettings())
        {
        }

        public UIChangeSerialNumberSettings(ChangeSerialNumberSettings settings) : base(settings)
        {
        }

        public string OldSerialNumber
        {
            get { return BusinessObject.OldSerialNumber; }
            set
            {
                BusinessObject.OldSerialNumber = value;
                OnPropertyChanged(nameof(OldSerialNumber));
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

        public ChangeSerialNumberReturnStatus ReturnStatus
        {
            get { return BusinessObject.ReturnStatus; }
            set
            {
                BusinessObject.ReturnStatus = value;
                OnPropertyChanged(nameof(ReturnStatus));
            }
        }
    }
}
