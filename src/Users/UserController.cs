/*
 * Manages company-file users through the user service. It lists all users, loads one by the entity
 * id, creates users and deletes them by name. Status changes, permission copying and password
 * resets act on the user name of the current DataRecord. Nothing here catches exceptions, so any
 * that the service throws reach the caller; otherwise each action returns true.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.Users
{
    public class UserController : BaseControllerBusinessObject<IUserService, IUser, UIUser>
    {
        public new UserContext Context
        {
            get
            {
                return (UserContext)base.Context;
            }
        }

        protected override IEnumerable<IUser> GetDataObjectList()
        {
            return ObjectService.GetAllUsers();
        }

        public override IUser GetDataObject()
        {
            // The entity id is cast to int before the lookup.
            return ObjectService.GetItemById((int)EntInfo.Id);
        }
        
        public bool CreateNewUser(string userName, string password)
        {
            ObjectService.CreateNewUser(userName, password);
            return true;
        }

        public bool ChangeStatus()
        {
            // None returns without calling the service; an enum value not listed here also falls
            // through to true with no call.
            switch (DataRecord.PendingStatus)
            {
                case UserStatusUpdateState.None:
                    return true;
                case UserStatusUpdateState.MakeActive:
                    ObjectService.MakeUserActive(DataRecord.UserName);
                    break;
                case UserStatusUpdateState.MakeInactive:
                    ObjectService.MakeUserInactive(DataRecord.UserName);
                    break;
            }
            return true;
        }

        public bool CopyPermissions(string userName)
        {
            // The current record's user name goes first and the given name second.
            ObjectService.CopyPermissions(DataRecord.UserName, userName);
            return true;
        }

        public bool ChangePassword(string password)
        {
            ObjectService.ResetPassword(DataRecord.UserName, password);
            return true;
        }

        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            // The object must be a UIUser or the cast throws; deletion is by user name.
            UIUser userToDelete = (UIUser)objectToDelete;
            ObjectService.DeleteUser(userToDelete.UserName);
        }
    }
}
