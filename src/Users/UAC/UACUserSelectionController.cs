/*
 * Drives the user selection list, whose users are loaded once from the user service and can
 * include unsaved placeholder rows named "[New]". Serial number, data file GUID and sync flag come
 * from positions 0, 1 and 2 of the entity parameters, and exactly three parameters must be present
 * once initialisation finishes. For online or sync files, prompts offer to open a browser page for
 * managing the selected user, built from a configured base URL, the compliance region and the data
 * file GUID. Message boxes and the browser are reached through injected interfaces.
 */
using VALNEVIK.Huxley.API.Enums;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using System.Windows.Forms;
using AccountRight.Common;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Users.UAC
{
    public class UACUserSelectionController : BaseController
    {
        /// <summary>
        /// Marks a row that has not been saved yet; SelectedUserIsNew and NewUserExists detect it
        /// by this name.
        /// </summary>
        public const string NewUserPlaceholderName = "[New]";
        private const string ValnevikAppUrlSettingKey = "ValnevikAppUrl";
        private const string ValnevikAppDefaultUrl = "https://app.example/";

        private readonly IMessageBoxAlert _messageBox;
        private readonly IBrowserUtility _browserUtility;

        private UIUACUser _newUser;
        private IUserService _userService;
        private BindingList<UIUACUser> _userList;
        private string _serialNumber;

        private IUserService UserService => _userService ?? (_userService = Context.CreateService<IUserService>());

        public UACUserSelectionController()
            : this(new MessageBoxAlert(), new BrowserUtility())
        {
        }

        /// <summary>
        /// Accepts the message box and browser helpers as parameters, so both user-facing actions
        /// can be replaced.
        /// </summary>
        internal UACUserSelectionController(IMessageBoxAlert messageBox, IBrowserUtility browserUtility)
        {
            _messageBox = messageBox;
            _browserUtility = browserUtility;
        }

        /// <summary>
        /// A parameter that is not a string leaves the cache null, so each read looks it up again.
        /// </summary>
        public string SerialNumber => _serialNumber ?? (_serialNumber = ExtractParameterOrDefault<string>(0));

        /// <summary>
        /// Guid.Empty means "not yet read", so an empty GUID parameter is read again on every
        /// access.
        /// </summary>
        private Guid _dataFileGuid = Guid.Empty;
        public Guid DataFileGuid
        {
            get
            {
                if (_dataFileGuid != Guid.Empty)
                {
                    return _dataFileGuid;
                }
                return _dataFileGuid = ExtractParameterOrDefault<Guid>(1);
            }
        }


        /// <summary>
        /// Not cached; each read goes back to the parameters.
        /// </summary>
        public bool IsSyncFile => ExtractParameterOrDefault<bool>(2);

        /// <summary>
        /// Built on first read. ResetUserList discards it so the next read reloads it from the
        /// service.
        /// </summary>
        public BindingList<UIUACUser> UserList => _userList ?? (_userList = BuildUserListFromService());

        public static bool UserHasTransactions => false;

        public UIUACUser SelectedUser { get; set; }

        public bool SelectedUserIsNew => SelectedUser?.UserName == NewUserPlaceholderName;

        public bool SelectedUserIsAdvisor => SelectedUser?.IsAdvisor ?? false;

        /// <summary>
        /// Reports false until UserList has been read at least once.
        /// </summary>
        public bool NewUserExists => _userList?.Any(u => u.UserName == NewUserPlaceholderName) ?? false;

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            ValidateRequiredParameters();
        }

        public void AddNewUser()
        {
            AddUser(false);
        }

        public void AddNewAdvisorUser()
        {
            AddUser(true);
        }

        public void RemoveNewUser()
        {
            // Removes only the most recently added placeholder; this does nothing while the list
            // is not built.
            _userList?.Remove(_newUser);
        }

        /// <summary>
        /// Requires a selected user. The list is dropped afterwards so the deleted user disappears
        /// on the next read.
        /// </summary>
        public void DeleteExistingUser()
        {
            UserService.DeleteUser(SelectedUser.UserName);
            ResetUserList();
        }

        public void ResetUserList()
        {
            _userList = null;
        }

        /// <summary>
        /// Turns the prompt off only when the stored value is true or unset. An unset value counts
        /// as true, and a property of another type is ignored.
        /// </summary>
        public void SetAssignRolesPromptUserPreference()
        {
            var userPropertyService = Context.CreateService<IUserPropertyService>();
            var promptAssignUserRolesProperty = userPropertyService.GetPropertyByName(Constants.PromptAssignUserRoles_UserProperty) as IUserPropertyBool;
            if (promptAssignUserRolesProperty != null && ShouldUpdatePromptProperty(promptAssignUserRolesProperty))
            {
                DisableRoleAssignmentPrompt(userPropertyService, promptAssignUserRolesProperty);
            }
        }

        public void PromptOnlineUserModificationRequired(string userName)
        {
            // The checks short-circuit, so the yes/no dialog appears only for an online or sync
            // file, a writable controller and a selected user with an online identity.
            if (ShouldPromptForOnlineModification() && IsSelectedUserOnlineUser() && ShouldLaunchBrowserForUserModification(userName))
            {
                LaunchBrowserManageOnlineUser();
            }
        }

        public void AlertUnableToInviteUser()
        {
            if (ShowInviteUserAlert() == DialogResult.Yes)
            {
                LaunchBrowserManageOnlineUser();
            }
        }

        public void LaunchBrowserManageOnlineUser()
        {
            var link = BuildManageUserUrl();
            LaunchBrowserWithUrl(link);
        }

        #region Private Methods

        /// <summary>
        /// With parameters {"123", someGuid, true}: index 2 as bool gives true, index 0 as Guid
        /// gives Guid.Empty, and index 5 gives the default for T.
        /// </summary>
        private T ExtractParameterOrDefault<T>(int index)
        {
            return EntInfo.Parameters is {} parameters && parameters.Length > index && parameters[index] is T typedValue
                ? typedValue
                : default(T);
        }

        private void ValidateRequiredParameters()
        {
            // Null parameters make the comparison null != 3, which also throws.
            if (EntInfo.Parameters?.Length != 3)
            {
                throw new ArgumentException("EntInfo.Parameters");
            }
        }

        /// <summary>
        /// While the list is not built, nothing is added and the previous placeholder, possibly
        /// null, is returned. Repeated calls add several placeholders, but only the last one is
        /// remembered.
        /// </summary>
        private UIUACUser AddUser(bool isAdvisor)
        {
            if (_userList == null)
            {
                return _newUser;
            }

            _newUser = CreateNewUser(isAdvisor);
            _userList.Add(_newUser);
            return _newUser;
        }

        private BindingList<UIUACUser> BuildUserListFromService()
        {
            var users = GetActiveUsersFromService()
                .Select(CreateUIUserFromServiceUser)
                .ToList();

            return new BindingList<UIUACUser>(users);
        }

        /// <summary>
        /// Drops system users and sorts the rest by user name.
        /// </summary>
        private IOrderedEnumerable<IUser> GetActiveUsersFromService()
        {
            return UserService.GetAllUsers()
                .Where(o => !o.IsSystem)
                .OrderBy(o => o.UserName);
        }

        private static UIUACUser CreateUIUserFromServiceUser(IUser user)
        {
            return new UIUACUser
            {
                Id = user.Id,
                UserName = user.UserName,
                IsActive = user.IsActive,
                RoleIds = user.RoleIds,
                EmailAddress = user.EmailAddress,
                MydotIdentity = user.DecodedMydotIdentity,
                IsAdvisor = user.IsAdvisor,
                IsOnlineAdministrator = user.IsOnlineAdministrator
            };
        }

        private static UIUACUser CreateNewUser(bool isAdvisor)
        {
            return new UIUACUser
            {
                UserName = NewUserPlaceholderName,
                IsInActive = false,
                IsAdvisor = isAdvisor
            };
        }

        private bool ShouldUpdatePromptProperty(IUserPropertyBool promptAssignUserRolesProperty)
        {
            // A null stored value is treated as true, so an unset preference still gets switched
            // off.
            return promptAssignUserRolesProperty != null && (promptAssignUserRolesProperty.Value ?? true);
        }

        private void DisableRoleAssignmentPrompt(IUserPropertyService userPropertyService, IUserPropertyBool promptAssignUserRolesProperty)
        {
            promptAssignUserRolesProperty.Value = false;
            userPropertyService.UpdateProperty(promptAssignUserRolesProperty);
        }

        private bool ShouldPromptForOnlineModification()
        {
            // Applies to online files and sync files alike, but never in read-only mode or with no
            // selection.
            return (Context.IsOnlineFile || IsSyncFile) && !IsReadOnly && SelectedUser != null;
        }

        private bool IsSelectedUserOnlineUser()
        {
            return !string.IsNullOrEmpty(SelectedUser?.MydotIdentity);
        }

        private bool ShouldLaunchBrowserForUserModification(string userName)
        {
            var message = string.Format(Languages.UAC_PromptUponUserModificationOnlineChangesRequiredMessage, userName);
            var title = Languages.UAC_PromptUponUserModificationOnlineChangesRequiredTitle;
            return _messageBox.Show(MessageBoxAlertType.Information, message, title, MessageBoxAlertButtons.YesNo) ==
                   DialogResult.Yes;
        }

        private DialogResult ShowInviteUserAlert()
        {
            var message = Languages.UAC_AlertUnableToInviteUserMessage_App;
            var yesText = Languages.UAC_AlertUnableToInviteUserYesButtonText_App;
            // The Yes button gets custom text, and the No button uses its own localised text.
            return _messageBox.Show(MessageBoxAlertType.Information, message, Languages.UAC_AlertUnableToInviteUserTitle,
                MessageBoxAlertButtons.YesNo, yesText, string.Empty, Languages.UAC_AlertUnableToInviteUserNoButtonText,
                null, null);
        }

        private string BuildManageUserUrl()
        {
            // Falls back to the built-in default URL when the app setting is missing.
            var baseUrl = VALNEVIK.Huxley.Utilities.Context.ConfigurationHelper.GetAppSettingStatic(ValnevikAppUrlSettingKey, ValnevikAppDefaultUrl);
            var regionString = ComplianceRegion.ToString().ToLowerInvariant();
            return $"{baseUrl}#/{regionString}/{DataFileGuid}/user/";
        }

        private void LaunchBrowserWithUrl(string url)
        {
            _browserUtility.LaunchWebBrowser(url);
        }

        #endregion
    }
}
