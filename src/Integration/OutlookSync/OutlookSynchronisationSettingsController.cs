/*
 * Reads and writes a user's four Outlook synchronisation settings, stored as user properties:
 * three text custom fields and one default folder flag. Initialisation loads every property of the
 * current user and keeps those whose type and localised name match a setting. The public
 * properties return defaults when nothing was found and create new property objects on first
 * write. Nothing is stored until SaveSettings inserts new properties and updates existing ones
 * through the same service. GetCustomFieldEnum builds the choices for a custom field list from the
 * values chosen in two other lists.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Integration.OutlookSync
{
    public class OutlookSynchronisationSettingsController : BaseController
    {
        private IUserPropertyService _userPropertyService;
        private IUserPropertyString _userSetting1;
        private IUserPropertyString _userSetting2;
        private IUserPropertyString _userSetting3;
        private IUserPropertyBool _userSetting4;
        protected override void OnAfterInitializedController()
        {
            // The service created here is kept for the setters and saves, so they rely on
            // initialisation having run first.
            _userPropertyService = Context.CreateService<IUserPropertyService>(false);
            _userPropertyService.GetAllProperties(Context.CurrentUser.Id).ForEach(SetProperty);
        }
        private void SetProperty(IUserProperty iUserProperty)
        {
            // A property must match both the expected type and the localised name. Anything else
            // is ignored, and a later match for the same setting replaces an earlier one.
            if (iUserProperty is IUserPropertyBool)
            {
                if (iUserProperty.Name == UI.Resources.Languages.Outlook_Settings_DefaultFolder)
                {
                    _userSetting4 = iUserProperty as IUserPropertyBool;
                }
            }
            else if (iUserProperty is IUserPropertyString)
            {
                if (iUserProperty.Name == UI.Resources.Languages.Outlook_Settings_CustomField1)
                {
                    _userSetting1 = iUserProperty as IUserPropertyString;
                }
                else if (iUserProperty.Name == UI.Resources.Languages.Outlook_Settings_CustomField2)
                {
                    _userSetting2 = iUserProperty as IUserPropertyString;
                }
                else if (iUserProperty.Name == UI.Resources.Languages.Outlook_Settings_CustomField3)
                {
                    _userSetting3 = iUserProperty as IUserPropertyString;
                }
            }
        }
        private void saveProperty(IUserProperty iUserProperty)
        {
            // A setting that was neither loaded nor assigned is null and is skipped.
            if (iUserProperty == null)
                return;
            // New objects created by the setters are inserted; ones loaded from the service are
            // updated.
            if (iUserProperty.IsNew)
                _userPropertyService.InsertProperty(iUserProperty);
            else
                _userPropertyService.UpdateProperty(iUserProperty);
        }
        public string UserSettings1
        {
            get
            {
                if (_userSetting1 != null)
                    return _userSetting1.Value;
                // The literal "None" is returned when no stored property exists.
                return "None";
            }
            set
            {
                // The first write creates an unsaved property for the current user; later writes
                // only change its value.
                if (_userSetting1 == null)
                    _userSetting1 = _userPropertyService.GetNewUserPropertyString(UI.Resources.Languages.Outlook_Settings_CustomField1, Context.CurrentUser.Id, value);
                else
                    _userSetting1.Value = value;
            }
        }
        public string UserSettings2
        {
            get
            {
                if (_userSetting2 != null)
                    return _userSetting2.Value;
                return "None";
            }
            set
            {
                if (_userSetting2 == null)
                    _userSetting2 = _userPropertyService.GetNewUserPropertyString(UI.Resources.Languages.Outlook_Settings_CustomField2, Context.CurrentUser.Id, value);
                else
                    _userSetting2.Value = value;
            }
        }
        public string UserSettings3
        {
            get
            {
                if (_userSetting3 != null)
                    return _userSetting3.Value;
                return "None";
            }
            set
            {
                if (_userSetting3 == null)
                    _userSetting3 = _userPropertyService.GetNewUserPropertyString(UI.Resources.Languages.Outlook_Settings_CustomField3, Context.CurrentUser.Id, value);
                else
                    _userSetting3.Value = value;
            }
        }
        public bool UserSettings4
        {
            get
            {
                // A null stored value reads as false.
                if (_userSetting4 != null)
                    return _userSetting4.Value.GetValueOrDefault();
                return false;
            }
            set
            {
                if (_userSetting4 == null)
                    _userSetting4 = _userPropertyService.GetNewUserPropertyBool(UI.Resources.Languages.Outlook_Settings_DefaultFolder, Context.CurrentUser.Id, value);
                else
                    _userSetting4.Value = value;
            }
        }
        public List<KeyValuePair<CustomField, string>> GetCustomFieldEnum(CustomField list1value, CustomField list2value)
        {
            // Starting from an empty list, each of Anniversary, Spouse and Birthday is added only
            // if neither argument equals it, and None and Categories are always appended. Example:
            // list1value Spouse and list2value None give Anniversary, Birthday, None, Categories.
            var list = new List<KeyValuePair<CustomField, string>>();
            if (list1value == CustomField.Anniversary || list2value == CustomField.Anniversary)
            {
                list.Remove(new KeyValuePair<CustomField, string>(CustomField.Anniversary, "Anniversary"));
            }
            else
            {
                if (!list.Contains(new KeyValuePair<CustomField, string>(CustomField.Anniversary, "Anniversary")))
                    list.Add(new KeyValuePair<CustomField, string>(CustomField.Anniversary, "Anniversary"));
            }
            if (list1value == CustomField.Spouse || list2value == CustomField.Spouse)
            {
                list.Remove(new KeyValuePair<CustomField, string>(CustomField.Spouse, "Spouse"));
            }
            else
            {
                if (!list.Contains(new KeyValuePair<CustomField, string>(CustomField.Spouse, "Spouse")))
                    list.Add(new KeyValuePair<CustomField, string>(CustomField.Spouse, "Spouse"));
            }
            if (list1value == CustomField.Birthday || list2value == CustomField.Birthday)
            {
                list.Remove(new KeyValuePair<CustomField, string>(CustomField.Birthday, "Birthday"));
            }
            else
            {
                if (!list.Contains(new KeyValuePair<CustomField, string>(CustomField.Birthday, "Birthday")))
                    list.Add(new KeyValuePair<CustomField, string>(CustomField.Birthday, "Birthday"));
            }
            if (!list.Contains(new KeyValuePair<CustomField, string>(CustomField.None, "None")))
            {
                list.Add(new KeyValuePair<CustomField, string>(CustomField.None, "None"));
            }
            if (!list.Contains(new KeyValuePair<CustomField, string>(CustomField.Categories, "Categories")))
            {
                list.Add(new KeyValuePair<CustomField, string>(CustomField.Categories, "Categories"));
            }
            return list;
        }
        public bool SaveSettings()
        {
            try
            {
                // Settings are saved in order. If one fails validation, calls already made for
                // earlier ones are not undone here.
                saveProperty(_userSetting1);
                saveProperty(_userSetting2);
                saveProperty(_userSetting3);
                saveProperty(_userSetting4);
            }
            catch (HuxleyValidationException ex)
            {
                // The validation failure is shown to the user as localised text and reported as
                // false rather than rethrown.
                MessageBoxAlert.Show(MessageBoxAlertType.Error, ex.GetLocalisedValidationResultText(this.ProductProfile));
                return false;
            }
            return true;
        }
    }
}
