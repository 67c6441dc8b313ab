/*
 * Validates a single serial number entry. The old serial number comes from entity parameter 0 and
 * is placed in a fresh settings object each time GetDataObject is called. ValidateSerialNumber
 * checks only the SerialNumber property of DataRecord.
 */
using System.Linq.Expressions;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    public class ChangeSerialNumberSingleStepController : BaseControllerBusinessObject<ChangeSerialNumberSettings, UIChangeSerialNumberSettings>
    {
        private ChangeSerialNumberSettings _serialNumberBusinessObject;

        public API.Base.ValidationState ValidateSerialNumber()
        {
            // The property name is taken from the lambda, so renaming SerialNumber keeps this call
            // pointing at the right member.
            return Validate(DataRecord, ObjectDescriber.GetName(() => DataRecord.SerialNumber));
        }

        public override ChangeSerialNumberSettings GetDataObject()
        {
            // A null parameter becomes the empty string. Unlike the other controllers, nothing is
            // cached, and each call replaces the object.
            string oldSerialNumber = EntInfo.GetParameter<string>(0) ?? string.Empty;
            _serialNumberBusinessObject = new ChangeSerialNumberSettings { OldSerialNumber = oldSerialNumber};
            return _serialNumberBusinessObject;
        }
    }
}
