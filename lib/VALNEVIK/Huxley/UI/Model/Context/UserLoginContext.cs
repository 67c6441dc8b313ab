using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class UserLoginContext : UIContext, IUserLoginContext
    {
        public UserLoginContext(IUIContext session) : base(session)
        {
        }

        private IUserService UserService => CreateService<IUserService>();

        /// <summary>The user signs in when the password matches the stored hash, and is the user of the file; refused otherwise.</summary>
        public void Login(string userName, string password)
        {
            CurrentUser = UserService.Login(userName, password);
            Database.CurrentUser = CurrentUser;
            Database.SignedIn(userName, password);
        }

        /// <summary>Signs in, then links the user to the online identity signed in on this computer.</summary>
        public void LoginAndLinkMydot(string userName, string password, string myUsername)
        {
            Login(userName, password);
            if (string.IsNullOrEmpty(myUsername))
            {
                throw new HuxleySecurityException(ExceptionCodes.AccessDenied);
            }
            CurrentUser.DecodedMydotIdentity = myUsername;
            UserService.UpdateUser(CurrentUser, false);
        }

        /// <summary>Signs in the active user linked to an online identity that the online sign-in has confirmed.</summary>
        public bool LoginAsMydotUsername(string myUsername)
        {
            var user = UserService.GetAllUsers().FirstOrDefault(u => u.IsActive && !string.IsNullOrEmpty(myUsername)
                && string.Equals(u.DecodedMydotIdentity, myUsername, StringComparison.OrdinalIgnoreCase));
            CurrentUser = user ?? CurrentUser;
            Database.CurrentUser = CurrentUser;
            return user != null;
        }

        /// <summary>Makes a user linked to the online identity and gives its id.</summary>
        public string CreateNewUserForMydot(string userName, string password, string myUsername)
        {
            return UserService.CreateNewUser(userName, password, null, myUsername, false, true, false, null).Id.ToString();
        }

        /// <summary>The company file opened through that connection, as the screens know it.</summary>
        public IUICompanyFile GetCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile connection)
        {
            return (IUICompanyFile)connection;
        }

        /// <summary>A service over the given company file.</summary>
        public T CreateService<T>(UICompanyFile companyFile) where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase
        {
            return ((VALNEVIK.Huxley.Services.Core.CompanyFileDatabase)companyFile.BusinessObject).CreateService<T>();
        }

        /// <summary>Drops the sign-in of a company file that did not finish opening.</summary>
        public void ClearCompanyFile()
        {
            CurrentUser = null;
        }
    }
}
