/*
 * Manages users by user name. It creates, updates, deletes, activates and deactivates users,
 * copies permissions between them, and resets or changes passwords. It also logs a user in,
 * compares a password with the admin's, and lists who is logged into the company file.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The users of the company file, their passwords and roles.</summary>
    public interface IUserService : IBusinessObjectService<IUser>
    {
        IEnumerable<IUser> GetAllUsers();
        IUser GetUser(string userName);
        IUser CreateNewUser(string userName, string password);
        /// <summary>
        /// The long overload also sets the e-mail address, mydotIdentity, the advisor, active and
        /// online administrator flags, and the role ids.
        /// </summary>
        IUser CreateNewUser(string userName, string password, string emailAddress, string mydotIdentity, bool isAdvisor, bool isActive, bool isOnlineAdministrator, IList<int> roleIds);
        /// <summary>
        /// updateRoles decides whether the user's roles are written along with the other fields.
        /// </summary>
        void UpdateUser(IUser user, bool updateRoles);
        void DeleteUser(string userName);
        void MakeUserActive(string userName);
        void MakeUserInactive(string userName);
        void CopyPermissions(string fromUserName, string toUserName);
        void ResetPassword(string userName, string password);
        void ChangePassword(string userName, string oldPassword, string newPassword);
        /// <summary>
        /// Returns the user for the given name and password.
        /// </summary>
        IUser Login(string userName, string password);
        bool IsPasswordSameAsAdmin(string adminUserName, string password);
        IEnumerable<string> GetAllUsersLoggedIntoCompanyFile();
    }
}
