/*
 * Manages the company file's users on top of StoreService, whose Records hold the stored users.
 * Find looks users up by name, trimming it and ignoring case, and FindOrThrow turns a miss into
 * UserNotKnown. Passwords pass only through SetPassword, which gives a fresh salt, and
 * PasswordMatches, which rehashes with the stored salt. Reads that return a user fill its
 * entitlements and system roles through WithEntitlements. Methods that change a found user in
 * place call Database.Save themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Core.Security;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Utilities.Encryption;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The users of the company file. Passwords are kept only as salted PBKDF2 hashes. A user read
    /// through the service carries the entitlements of its roles. A file with no users gets the
    /// roles every file starts with and an Administrator in the Administrator role with a blank
    /// password.
    /// </summary>
    public class UserService : StoreService<IUser, User>, IUserService
    {
        public UserService(CompanyFileDatabase database) : base(database)
        {
            // System roles must exist first, because the new Administrator is given the
            // Administrator system role. First throws if that role is missing.
            RoleService.EnsureSystemRoles(database);
            // Runs on every construction, but adds a user only while the store holds none.
            if (!Records.Any())
            {
                var adminRole = database.Table<Role>().First(r => r.SystemRoleId == SystemRoleId.Administrator);
                var admin = new User { UserName = "Administrator", RoleIds = new List<int> { adminRole.Id } };
                SetPassword(admin, string.Empty);
                admin.Id = database.NextId<User>();
                Records.Add(admin);
                database.Save();
            }
        }

        public override IUser GetItemById(int id)
        {
            // The base result must be a User for this cast. A null passes through WithEntitlements
            // unchanged.
            return WithEntitlements((User)base.GetItemById(id));
        }

        public IEnumerable<IUser> GetAllUsers()
        {
            return GetAllItems().Select(u => WithEntitlements((User)u)).ToList();
        }

        public IUser GetUser(string userName)
        {
            // Entitlements are filled on what Copy returns, not on the row in Records. An unknown
            // name gives null.
            return WithEntitlements(Database.Copy(Find(userName)));
        }

        public IUser CreateNewUser(string userName, string password)
        {
            return CreateNewUser(userName, password, null, null, false, true, false, new List<int>());
        }

        public IUser CreateNewUser(string userName, string password, string emailAddress, string mydotIdentity, bool isAdvisor, bool isActive, bool isOnlineAdministrator, IList<int> roleIds)
        {
            // The name is trimmed before it is stored, so " Sam " becomes "Sam". Null roles become
            // an empty list, and a given role list is copied so that later changes to it do not
            // reach the user.
            var user = new User
            {
                UserName = userName?.Trim(),
                EmailAddress = emailAddress,
                DecodedMydotIdentity = mydotIdentity,
                IsAdvisor = isAdvisor,
                IsActive = isActive,
                IsOnlineAdministrator = isOnlineAdministrator,
                RoleIds = new List<int>(roleIds ?? new List<int>())
            };
            SetPassword(user, password);
            return InsertItem(user);
        }

        /// <summary>Saves the user's details; its password stays as stored, and its roles only when asked.</summary>
        public void UpdateUser(IUser user, bool updateRoles)
        {
            var stored = Records.First(r => r.Id == user.Id);
            var changed = (User)Database.Copy(user);
            // The hash and salt come from the stored user, so UpdateUser cannot change a password.
            // ResetPassword and ChangePassword do that.
            changed.PasswordHash = stored.PasswordHash;
            changed.PasswordSalt = stored.PasswordSalt;
            if (!updateRoles)
            {
                // Copies the stored role list rather than sharing it, so the record being saved
                // and the stored one do not share one list.
                changed.RoleIds = new List<int>(stored.RoleIds);
            }
            UpdateItem(changed);
        }

        public void DeleteUser(string userName)
        {
            var user = FindOrThrow(userName);
            if (user.IsSystem || user.UserName == "Administrator")
            {
                throw new HuxleyValidationException(new[] { new ValidationResult(Severity.Error, nameof(IUser.UserName), "This user can't be deleted.") });
            }
            DeleteItem(user.Id);
        }

        public void MakeUserActive(string userName)
        {
            FindOrThrow(userName).IsActive = true;
            Database.Save();
        }

        public void MakeUserInactive(string userName)
        {
            FindOrThrow(userName).IsActive = false;
            Database.Save();
        }

        /// <summary>Gives the second user the roles of the first.</summary>
        public void CopyPermissions(string fromUserName, string toUserName)
        {
            // The target's roles are replaced, not merged, with a copy of the source's list. If
            // either name is unknown, it throws before anything is saved.
            FindOrThrow(toUserName).RoleIds = new List<int>(FindOrThrow(fromUserName).RoleIds);
            Database.Save();
        }

        public void ResetPassword(string userName, string password)
        {
            SetPassword(FindOrThrow(userName), password);
            Database.Save();
        }

        public void ChangePassword(string userName, string oldPassword, string newPassword)
        {
            // Checks run in this order: known user, then active, then old password. The new salt
            // and hash are stored only after all three pass.
            var user = Find(userName) ?? throw new HuxleySecurityException(ExceptionCodes.USERNAME_OR_PASSWORD_INVALID);
            if (!user.IsActive)
            {
                throw new HuxleySecurityException(ExceptionCodes.USER_INACTIVE);
            }
            if (!PasswordMatches(user, oldPassword))
            {
                throw new HuxleyDataException(ExceptionCodes.NOT_CURRENT_PASSWORD);
            }
            SetPassword(user, newPassword);
            Database.Save();
        }

        /// <summary>The active user of that name whose password matches, with its entitlements; refused otherwise.</summary>
        public IUser Login(string userName, string password)
        {
            // The password is checked before IsActive. An inactive user with a wrong password gets
            // LoginOrPasswordIncorrect, and only one with the right password gets USER_INACTIVE.
            var user = Find(userName);
            if (user == null)
            {
                throw new HuxleySecurityException(ExceptionCodes.UserNotKnown);
            }
            if (!PasswordMatches(user, password))
            {
                throw new HuxleySecurityException(ExceptionCodes.LoginOrPasswordIncorrect);
            }
            if (!user.IsActive)
            {
                throw new HuxleySecurityException(ExceptionCodes.USER_INACTIVE);
            }
            // Looks the user up again by name so that the returned user has its entitlements
            // filled.
            return GetUser(userName);
        }

        /// <summary>
        /// The users the online company file service lists as signed in to this file, each once,
        /// other than the one signed in here.
        /// </summary>
        public IEnumerable<string> GetAllUsersLoggedIntoCompanyFile()
        {
            var loggedOn = Database.Application.CreateCollabService<VALNEVIK.Huxley.Collaboration.Interfaces.ICloudFileClientService>().GetCompanyFileUsersLoggedOn(Database.Id);
            // The answer is a newline-separated list of names, and null gives an empty list.
            // Distinct compares names exactly, while the current user is left out ignoring case.
            // With no current user, no one is left out.
            return (loggedOn ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Distinct()
                .Where(u => !string.Equals(u, Database.CurrentUser?.UserName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>Whether the password is the administrator's own, checked against its stored hash.</summary>
        public bool IsPasswordSameAsAdmin(string adminUserName, string password)
        {
            var admin = Find(adminUserName);
            return admin != null && PasswordMatches(admin, password);
        }

        protected override IEnumerable<IValidationResult> Validate(IUser item)
        {
            var name = item.UserName?.Trim() ?? string.Empty;
            // The trimmed name is counted. "  Sam  " passes as 3 characters, 26 characters fail,
            // and "(system)" is refused in any case.
            if (name.Length == 0 || name.Length > 25 || name.ToUpper() == "(SYSTEM)")
            {
                yield return new ValidationResult(Severity.Error, nameof(IUser.UserName), "A user ID of 1 to 25 characters is required.");
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.UserName, name, StringComparison.OrdinalIgnoreCase)))
            {
                // Only a user with a different id counts as a clash, so saving a user under its
                // own name passes.
                yield return new ValidationResult(Severity.Error, nameof(IUser.UserName), "This user ID is already used.");
            }
        }

        private User Find(string userName)
        {
            // Trims the name asked for and ignores case, so " ADMINISTRATOR " finds Administrator.
            return Records.FirstOrDefault(r => string.Equals(r.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private User FindOrThrow(string userName)
        {
            return Find(userName) ?? throw new HuxleySecurityException(ExceptionCodes.UserNotKnown);
        }

        /// <summary>Fills the user's entitlements and system roles from the roles it is in.</summary>
        private User WithEntitlements(User user)
        {
            if (user != null)
            {
                // An entitlement shared by several of the user's roles appears once. Role ids with
                // no Role row are skipped.
                user.Entitlements = Database.Table<Role>().Where(r => user.RoleIds.Contains(r.Id))
                    .SelectMany(r => r.Entitlements).Select(e => e.SystemEntitlement).Distinct().ToList();
                user.SystemRoles = Database.Table<Role>().Where(r => user.RoleIds.Contains(r.Id)).Select(r => r.SystemRoleId).ToList();
            }
            return user;
        }

        private static void SetPassword(User user, string password)
        {
            // A new salt each time means the same password gives a different hash every time. Salt
            // and hash must always change together.
            user.PasswordSalt = PasswordHasher.NewSalt();
            user.PasswordHash = PasswordHasher.Hash(password, user.PasswordSalt);
        }

        private static bool PasswordMatches(User user, string password)
        {
            // A user with no stored salt never matches any password.
            return user.PasswordSalt != null && PasswordHasher.Hash(password, user.PasswordSalt) == user.PasswordHash;
        }
    }
}
