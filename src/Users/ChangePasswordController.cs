/*
 * Lets a user change a company-file password in one of two ways: by giving a connection, a
 * username and the old password, or as the user already signed into the current context. Both
 * paths first compare the new and confirm values, showing an information alert and returning false
 * when they differ. They then run the service work through ExecuteAndHandleExceptions, which shows
 * a success alert or turns known failures into alerts and a false result. The connection-based
 * path also reinitialises token caches and clears the company-file authentication cache
 * afterwards, whether the attempt succeeded or threw.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ServiceModel.TokenCache;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Users
{
    public class ChangePasswordController : BaseController
    {
        private readonly IMessageBoxAlert _MessageBoxAlert;
        private readonly IAuthenticationCache _authenticationCache;

        /// <summary>
        /// Supplies the real alert and the shared authentication cache; the internal constructor
        /// lets substitutes be passed in instead.
        /// </summary>
        public ChangePasswordController()
            : this(new MessageBoxAlert(), AuthenticationCache.Instance)
        {
        }

        internal ChangePasswordController(IMessageBoxAlert messageBoxAlert, IAuthenticationCache authenticationCache)
        {
            _MessageBoxAlert = messageBoxAlert;
            _authenticationCache = authenticationCache;
        }

        /// <summary>
        /// Hides the base Context behind a cast, so a base context of another type throws
        /// InvalidCastException on access.
        /// </summary>
        public new IUserLoginContext Context
        {
            get { return (IUserLoginContext)base.Context; }
        }
        
        /// <summary>
        /// Opens the company file for the connection and disposes it on leaving. A file that needs
        /// a proxy service accepts any username without a lookup. Otherwise the user must be found
        /// and active, so an unknown username gives false.
        /// </summary>
        public bool IsValidUser(IHuxleyConnectionInformation connectionInfo, string username)
        {
            using (var cf = Context.GetCompanyFile(connectionInfo.CreateConnection()).BusinessObject)
            {
                // Only an explicit true skips the user lookup.
                if (cf.ProxyServiceRequired == true)
                {
                    return true;
                }

                var user = Context.CreateService<IUserService>(new UICompanyFile(cf)).GetUser(username);
                return user != null && user.IsActive;
            }
        }

        public bool ChangePassword(IHuxleyConnectionInformation connectionInfo, string username, string oldPassword, string newPassword, string confirmPassword)
        {
            // Validate New Passwords Match
            if (newPassword != confirmPassword)
            {
                _MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.UserLogin_PasswordConfirmPasswordMismatch);
                return false;
            }

            // The company file stays open across login, change and logout, and is disposed only
            // after the finally block has reset the caches.
            using (var cf = Context.GetCompanyFile(connectionInfo.CreateConnection()).BusinessObject)
            {
                try
                {
                    // Try to login using the Current Password
                    return ExecuteAndHandleExceptions(() =>
                            {
                                // Signing in with the old password comes first; if this call
                                // throws, the change and the logout are both skipped and the
                                // exception goes to the handler.
                                cf.Login(username, oldPassword);

                                // Change the password.
                                Context.CreateService<IUserService>(new UICompanyFile(cf)).ChangePassword(username, oldPassword, newPassword);

                                // Reached only when both the login and the password change return
                                // normally.
                                cf.Logout();
                            });
                }
                finally
                {
                    // Runs after success, a handled failure or a rethrown exception, so tokens and
                    // cached company-file credentials from before the attempt are not kept.
                    SecurityTokenCacheFactory.ReinitialiseTokenCaches();
                    _authenticationCache.ClearCompanyFileCache();
                }
            }
        }

        public bool ChangeCurrentUserPassword(string oldPassword, string newPassword, string confirmPassword)
        {
            // A null context means there is no signed-in session, so access is refused with an
            // exception rather than an alert.
            if (Context == null)
            {
                throw new HuxleySecurityException(ExceptionCodes.SERVICE_ACCESS_DENIED);
            }

            if (newPassword != confirmPassword)
            {
                _MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.UserLogin_PasswordConfirmPasswordMismatch);
                return false;
            }
            
            // The user name comes from the context's current user, so this path only ever changes
            // the signed-in user's password.
            return ExecuteAndHandleExceptions(() =>
                Context.CreateService<IUserService>(false).ChangePassword(Context.CurrentUser.UserName, oldPassword, newPassword));
        }

        /// <summary>
        /// Returns true only when the action completes, after showing the success alert. Known
        /// security codes, the not-current-password data code, communication errors and timeouts
        /// each show an alert and return false. Any other security or data exception code is
        /// rethrown, as is any exception type not caught here.
        /// </summary>
        private bool ExecuteAndHandleExceptions(Action toExecute)
        {
            try
            {
                toExecute();
                _MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.UserLogin_PasswordChangeSuccess);
                return true;
            }
            catch (HuxleySecurityException exception)
            {
                if (exception.ExceptionCode == ExceptionCodes.USERNAME_OR_PASSWORD_INVALID)
                {
                    _MessageBoxAlert.Show(MessageBoxAlertType.Error, Languages.UserLogin_UsernameOrPasswordInvalid);
                }
                else if (exception.ExceptionCode == ExceptionCodes.USER_INACTIVE)
                {
                    _MessageBoxAlert.Show(MessageBoxAlertType.Error, Languages.UserLogin_CannotChangeInactiveUserPassword);
                }
                else
                {
                    throw;
                }
            }
            catch (HuxleyDataException exception)
            {
                // A wrong current password reported by the data layer gets the same message as an
                // invalid username or password.
                if (exception.ExceptionCode == ExceptionCodes.NOT_CURRENT_PASSWORD)
                {
                    _MessageBoxAlert.Show(MessageBoxAlertType.Error, Languages.UserLogin_UsernameOrPasswordInvalid);
                }
                else
                {
                    throw;
                }
            }
            catch (CommunicationException)
            {
                // 2015.1 Cloud (user online file password changed from registry info)
                _MessageBoxAlert.Show(
                    MessageBoxAlertType.Information,
                    Languages.Cloud_InternetError_SignOn,
                    Languages.UnableToConnect,
                    MessageBoxAlertButtons.Ok,
                    helpTopic: null,
                    okText: Languages.MessageBoxAlert_Close,
                    cancelText: null,
                    owner: null,
                    options: null);
            }
            catch (TimeoutException)
            {
                // 2015.1 Cloud (user online file password changed from registry info)
                _MessageBoxAlert.Show(
                    MessageBoxAlertType.Error,
                    Languages.Cloud_TimeoutError,
                    Languages.Cloud_TimeoutError_Title,
                    MessageBoxAlertButtons.Ok,
                    helpTopic: null,
                    okText: Languages.MessageBoxAlert_Close,
                    cancelText: null,
                    owner: null,
                    options: null);
            }
            // Reached only after one of the handled catch blocks.
            return false;
        }
    }
}
