/*
 * Reads values passed to the controller through EntInfo.Parameters by position: a serial number at
 * index 0, a data-file Guid at index 1 and a sync flag at index 2. The first two are cached once
 * read, while the flag is read fresh on each access. SetPromptAssignUserRoles loads the named
 * boolean user property, sets its value and writes it back through the user property service.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Resources;
using System;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.Users
{
    public class RemindAssignUserRolesController : BaseController
    {
        private string _serialNumber;
        private Guid _dataFileGuid;

        public string SerialNumber
        {
            get
            {
                // Only a non-null value is cached, so while index 0 is missing or is not a string,
                // every call reads the parameters again.
                if (_serialNumber != null)
                    return _serialNumber;
                if (EntInfo.Parameters != null && EntInfo.Parameters.Any())
                {
                    _serialNumber = EntInfo.Parameters[0] as string;                    
                }
                return _serialNumber;
            }
        }

        public Guid DataFileGuid
        {
            get
            {
                // Guid.Empty marks "not yet read", so an empty Guid that was passed in is read
                // again on each call.
                if (_dataFileGuid != Guid.Empty)
                    return _dataFileGuid;
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length >= 2)
                {
                    if (EntInfo.Parameters[1] is Guid)
                    {
                        _dataFileGuid = (Guid)EntInfo.Parameters[1];
                    }
                }
                return _dataFileGuid;
            }
        }

        /// <summary>
        /// Detect if the datafile will be synced locally (Save As / Openning file with Create online file option)
        /// </summary>
        public bool IsSyncFile
        {
            get
            {
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length >= 3)
                {
                    // Fewer than three parameters, or a non-bool value at index 2, gives false.
                    if (EntInfo.Parameters[2] is bool)
                    {
                        return (bool)EntInfo.Parameters[2];
                    }
                }
                return false;
            }
        }

        public void SetPromptAssignUserRoles(bool prompt)
        {
            // The cast throws InvalidCastException if the property found by that name is not an
            // IUserPropertyBool.
            IUserPropertyBool userProperty = (IUserPropertyBool)Context.CreateService<Huxley.API.Services.Core.IUserPropertyService>(false).GetPropertyByName(Constants.PromptAssignUserRoles_UserProperty);
            userProperty.Value = prompt;
            UpdatePromptAssignUserRolesProperty(Context, userProperty);
        }

        private static void UpdatePromptAssignUserRolesProperty(IUIContext context, IUserProperty userProperty)
        {
            context.CreateService<Huxley.API.Services.Core.IUserPropertyService>(false).UpdateProperty(userProperty);
        }
    }
}
