/*
 * Checks that an entered password and its confirmation match, showing an information alert when
 * they do not; the alert can be supplied through the internal constructor.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Users
{
    public class OfflinePasswordController : BaseController
    {
        private readonly IMessageBoxAlert _messageBoxAlert;
        public const string FakePassword = "FakePassword";

        public OfflinePasswordController()
            :this (new MessageBoxAlert())
        {
        }

        internal OfflinePasswordController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        /// <summary>
        /// This function validates entered password against entered confirm password
        /// </summary>
        /// <param name="password">Entered password</param>
        /// <param name="passwordConfirm">Entered confirm password</param>
        /// <returns>Returns true if valid password</returns>
        public bool ValidatePassword(string password, string passwordConfirm)
        {
            // String equality here is ordinal and case-sensitive, so "Abc" against "abc" fails and
            // shows the alert, while two nulls count as a match.
            if (password == passwordConfirm)
            {
                return true;
            }
            else
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.UserLogin_PasswordConfirmPasswordMismatch);
                return false;
            }
        }
    }
}
