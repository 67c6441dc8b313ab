/*
 * Backs the wizard that replaces the company file's serial number. Its settings are created once
 * per instance with the current serial as the old value and are kept only in a field, not in the
 * session store. GoOnline records a return status that the caller later reads through
 * GetReturnValue. ChangeSerialNumber sends the new serial to the licence service, and
 * GetErrorMessageInfo turns failures into displayable information.
 */
using System;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.ActivationAndConfirmation
{
    public class ChangeSerialNumberController : BaseControllerBusinessObject<ChangeSerialNumberSettings, UIChangeSerialNumberSettings>
    {
        private ChangeSerialNumberSettings _wizardData;

        /// <summary>
        /// Cached only in the field, so a new instance starts with fresh settings.
        /// </summary>
        public override ChangeSerialNumberSettings GetDataObject()
        {
            if (_wizardData != null)
            {
                return _wizardData;
            }

            _wizardData = CreateWizardData();
            return _wizardData;
        }

        private ChangeSerialNumberSettings CreateWizardData()
        {
            // With no Context, the old serial number is the empty string.
            string oldSerialNumber = Context != null ? Context.CompanyLicence.SerialNumber : string.Empty;
            return new ChangeSerialNumberSettings { OldSerialNumber = oldSerialNumber };
        }

        public void GoOnline()
        {
            // Only records the choice. The caller reads it back through GetReturnValue.
            DataRecord.ReturnStatus = ChangeSerialNumberReturnStatus.GoOnlineToChangeProductLevel;
        }

        public ChangeSerialNumberReturnStatus GetReturnValue()
        {
            return DataRecord.ReturnStatus;
        }

        public void ChangeSerialNumber()
        {
            ILicenceService licenceService = Context.CreateService<ILicenceService>();
            // Reads _wizardData rather than DataRecord, so GetDataObject must already have run on
            // this instance.
            licenceService.ChangeSerialNumber(_wizardData.SerialNumber);
        }

        public HuxleyActivationErrorMessageInfo GetErrorMessageInfo(Exception exception)
        {
            return ExceptionMessageHelper.GetErrorMessageInfo(exception, ProductCode, ProductProfile, Context.Version);
        }
    }
}
