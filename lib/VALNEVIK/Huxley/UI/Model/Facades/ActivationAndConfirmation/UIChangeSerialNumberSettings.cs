/*
 * Binds the change serial number screen to a ChangeSerialNumberSettings object, passing the old
 * and new serial numbers and the return status straight through to it and raising a change on
 * every write. Only the new SerialNumber is checked, in ValidationResultsLocal; OldSerialNumber
 * and ReturnStatus are never validated here.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;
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

        /// <summary>A serial number has 12 digits.</summary>
        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // A null serial is treated as empty, so it fails the length test instead of throwing;
            // for example "12345678901" fails on length 11, and "12345-678901" has 12 characters
            // but fails on the dash.
            var serial = SerialNumber ?? string.Empty;
            if (serial.Length != 12 || !serial.All(char.IsDigit))
            {
                yield return new UIValidationResult(this, nameof(SerialNumber), Severity.Error, "A serial number has 12 digits.", 0);
            }
        }
    }
}
