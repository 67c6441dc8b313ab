/*
 * Backs the user details editor, which loads one user, edits its roles, validates input and saves
 * new or existing users. Setting SelectedUserName clears the cached User, so the next read reloads
 * it through GetUser. The role list is built after initialisation and shared by UserRoleList,
 * CanSave, IsAssignedAdminRole and both save paths. After a save, Password is set to the
 * FakePassword sentinel and IsDirty is cleared. UpdateExistingUser also re-records whether the
 * user holds the administrator role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Validation;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Framework;
using System.Windows.Forms;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Encryption;
using VALNEVIK.Huxley.UI.Resources;
using AccountRight.Common;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Users.UAC
{
	public class UACUserDetailsController : BaseController
	{
		private List<UIUACUserRole> _userRoleList;
		private UIUACUser _user;
		private IUserService _userService;
		private IRoleService _roleService;
		/// <summary>
		/// Sentinel held in Password after a save, so UpdateExistingUser resets the stored password
		/// only when a different value has been entered.
		/// </summary>
		public const string FakePassword = "FakePassword";


		public UACUserDetailsController()
		{

		}

		/// <summary>
		/// The user service may be injected here; when it is null, UserService creates one from the
		/// context on first use.
		/// </summary>
		public UACUserDetailsController(IUserService userService = null)
		{
			_userService = userService;
		}

		public new IUACUserSelectionContext Context
		{
			get { return (IUACUserSelectionContext)base.Context; }
		}

		public IUserService UserService
		{
			get { return _userService ?? (_userService = Context.CreateService<IUserService>()); }
		}

		public IRoleService RoleService
		{
			get { return _roleService ?? (_roleService = Context.CreateService<IRoleService>()); }
		}


		private bool _isDirty { get; set; }
		public bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}

		public bool WasAdminWhenUserSelected { get; set; }

		private string _selectedUserName = "";

		public new bool IsOnlineFile
		{
			get { return Context.IsOnlineFile; }
		}

		public bool IsSignedOnToCloud
		{
			get { return Context.CloudContext != null && !string.IsNullOrEmpty(Context.CloudContext.LoggedInMyUsername); }
		}

		public bool IsInactive { get; set; }

		public string Password { get; set; }

		public string SelectedUserName
		{
			get
			{
				return _selectedUserName;
			}
			set
			{
				_selectedUserName = value;
				User = null;
			}
		}

		public UIUACUser User
		{
			get
			{
				if (_user == null)
				{
					_user = GetUser();
				}

				return _user;
			}
			set
			{
				_user = value;
			}
		}

		/// <summary>
		/// Every read sets each role's Checked flag from the current User's RoleIds, so Checked
		/// values set on the list's objects since the last read are replaced. With no user loaded,
		/// every role comes back unchecked.
		/// </summary>
		public IList<UIUACUserRole> UserRoleList
		{
			get
			{
				if (_userRoleList == null)
				{
					_userRoleList = GetFilteredRoleList().ToList();
				}

				foreach (var role in _userRoleList)
				{
					var isChecked = User != null && User.RoleIds.Contains(role.Id);
					role.Checked = isChecked;
				}

				return _userRoleList;
			}
		}

		private IEnumerable<UIUACUserRole> GetFilteredRoleList()
		{
			return Context.GetUserRoleList().Where(role => !ShouldFilterRole(role));
		}

		/// <summary>
		/// Hides the AccessPanel system role only in the NZ compliance region while the
		/// ReconCompliance feature is off; every other role passes through.
		/// </summary>
		private bool ShouldFilterRole(UIUACUserRole role)
		{
			return role.SystemRoleId == SystemRoleId.AccessPanel && (Context.IsNzComplianceRegion && !Context.FeatureIsEnabled(Features.ReconCompliance));
		}

		protected override void OnAfterInitializedController()
		{
			base.OnAfterInitializedController();
			// Builds the role list up front because SaveNewUser, UpdateExistingUser, CanSave and
			// IsAssignedAdminRole read _userRoleList directly rather than through UserRoleList.
			_userRoleList = GetFilteredRoleList().ToList();
		}

		private void ResetWasAdminWhenUserSelected()
		{
			WasAdminWhenUserSelected = IsAssignedAdminRole;
		}

		/// <summary>
		/// An unknown name yields a blank, active user with an empty role list. A found user is
		/// mapped with IsActive inverted into IsInActive, and its role ids are copied into a new
		/// list, so edits made to the UI user's roles do not change the service entity's list.
		/// </summary>
		public UIUACUser GetUser()
		{
			IUser user = UserService.GetUser(SelectedUserName);

			return user == null 
				? new UIUACUser
				{
					UserName = "", 
					EmailAddress = "", 
					IsInActive = false, 
					IsReadOnly = false, 
					RoleIds = new List<int>(), 
					MydotIdentity = string.Empty
				} 
				: new UIUACUser 
				{
					UserName = user.UserName, 
					EmailAddress = user.EmailAddress, 
					IsInActive = ! user.IsActive, 
					IsReadOnly = user.IsReadOnly, 
					RoleIds = new List<int>(user.RoleIds), 
					MydotIdentity = user.DecodedMydotIdentity
				};
		}

		/// <summary>
		/// Takes the checked roles from _userRoleList, so that list must have been built first.
		/// Where throws ArgumentNullException when the list is null.
		/// </summary>
		public bool SaveNewUser(string userName, string password, string userEmail, string mydotIdentity, bool isAdvisor, bool isOnlineAdministrator)
		{
			var roleIds = _userRoleList
				.Where(s => s.Checked)
				.Select(checkedRole => checkedRole.Id).ToList();

			IUser newUser = UserService.CreateNewUser(userName, password, userEmail, mydotIdentity, isAdvisor, true, isOnlineAdministrator, roleIds);

			User = null;
			Password = FakePassword;
			IsDirty = false;
			return newUser != null;
		}

		public void UpdateExistingUser(string mydotIdentity, bool isOnlineAdministrator)
		{
			IUser user = UserService.GetUser(User.UserName);
			if (user != null)
			{
				user.IsActive = User.IsActive;
				user.EmailAddress = User.EmailAddress;
				user.IsReadOnly = User.IsReadOnly;
                user.DecodedMydotIdentity = mydotIdentity;
                user.IsOnlineAdministrator = isOnlineAdministrator;
				user.RoleIds.Clear();

				if (_userRoleList != null)
				{
					foreach (UIUACUserRole checkedRole in _userRoleList.Where(s => s.Checked))
					{
						user.RoleIds.Add(checkedRole.Id);
					}
				}

				UserService.UpdateUser(user, true);
			}

			// Null or the sentinel both mean the password was not changed; any other value is
			// written and then replaced by the sentinel again.
			if (Password != null && Password != FakePassword)
			{
				UserService.ResetPassword(User.UserName, Password);
				Password = FakePassword;
			}

			IsDirty = false;
            // Records the saved admin state as the new baseline for WasAdminWhenUserSelected.
            ResetWasAdminWhenUserSelected();
		}

		public void ClearRoleList()
		{
			if (_userRoleList != null)
			{
				_userRoleList.Clear();
				_userRoleList = null;
			}
		}

		public bool SaveUser(string userName, string password, string mydotIdentity, bool isNewUser = true, bool isAdvisor = false, bool isOnlineAdministrator = false)
		{
			if(isNewUser)
			{
				// The new-user path passes no email address.
				return SaveNewUser(userName, password, null, mydotIdentity, isAdvisor, isOnlineAdministrator);
			}

			UpdateExistingUser(mydotIdentity, isOnlineAdministrator);
			return true;
		}

		public IEnumerable<string> GetCheckedRoleNames()
		{
			return _userRoleList?.Where(r => r.Checked).Select(r => r.Role) ?? Enumerable.Empty<string>();
		}

		/// <summary>
		/// An inactive user can always be saved. An active user needs at least one checked role,
		/// and a list that was never built counts as none checked.
		/// </summary>
		public bool CanSave
		{
			get
			{
				if (!IsInactive)
				{
					if (_userRoleList != null)
					{
						return _userRoleList.Any(s => s.Checked);
					}

					return false;
				}

				return true;
			}
		}

		public bool IsAssignedAdminRole
		{
			get
			{
				// Compares case-insensitively, so a role named "ADMINISTRATOR" also counts.
				return _userRoleList != null && _userRoleList.Any(r => r.Checked && r.Role.ToLower()== "administrator");
			}
		}

		/// <summary>
		/// After trimming, the id must be 1 to 25 characters and must not equal "(SYSTEM)" in any
		/// case. A null argument throws at Trim.
		/// </summary>
		public bool IsValidUserID(string userID)
		{
			userID = userID.Trim();
			return userID.Length >= 1 && userID.Length <= 25 && userID.ToUpper() != "(SYSTEM)";
		}

		public bool IsValidPassword(string password)
		{
			return password.Trim().Length >= 0;
		}

		public bool IsValidComment(string comment)
		{
			// After trimming, the comment must be at most 49 characters.
			return comment.Trim().Length < 50;
		}

		public bool IsValidEmail(string email)
		{
			return email.Trim().Length >= 5 && IsValidEmailAddress(email.Trim());
		}

	    /// <summary>
	    /// Blank input is never unique. Otherwise the trimmed value is compared case-insensitively
	    /// with the decoded identity of every user except ignoreUser.
	    /// </summary>
	    public bool IsUniqueMydotIdentity(string mydotIdentity, string ignoreUser)
	    {
	        if (string.IsNullOrWhiteSpace(mydotIdentity))
	        {
	            return false;
	        }

	        var userServices = UserService.GetAllUsers().Where(u => u.UserName != ignoreUser);
            return userServices.All(u => !string.Equals(u.DecodedMydotIdentity, mydotIdentity.Trim(), StringComparison.InvariantCultureIgnoreCase));
	    }

        /// <summary>
        /// Only the user named exactly "Administrator" must keep the administrator role; every
        /// other name passes.
        /// </summary>
        public bool ValidateAdministratorHasAdminRole(string username)
        {
            return username == "Administrator" ? IsAssignedAdminRole : true;
        }

		private static bool IsValidEmailAddress(string emailAddress)
		{
			if (emailAddress == null)
			{
				return false;
			}

			int atIndex = emailAddress.IndexOf('@');
			int lastAtIndex = emailAddress.LastIndexOf('@');
			return atIndex > 0 
				&& lastAtIndex == atIndex
				&& atIndex < emailAddress.Length - 1  // it can't be the last character of the string  
				&& Regex.IsMatch(emailAddress,    // for the remainder of the string must match: 'xxx@xxx.xxx'
								"[\\w-]+" +       // one or more alphanumeric
								"@" +             // then contains an '@'
								 @"([\w-]+\.)+" + // one or more alphanumerics followed by a '.'
								 "[\\w-]+");      // one or more alphanumerics
		}

		/// <summary>
		/// Reads the third entity parameter and treats a missing or non-boolean value as false.
		/// </summary>
		public bool IsSyncFile
		{
			get
			{
				if (EntInfo.Parameters != null)
				{
					if (EntInfo.Parameters.Length >= 3)
					{
						if (EntInfo.Parameters[2] is bool)
						{
							return (bool)EntInfo.Parameters[2];
						}
					}
				}

				return false;
			}
		}
	}
}
