/*
 * Binds the OAuth sign-in fields (user name, password and the remember-me choice) to the wrapped
 * IOAuthCredentials. Each write goes straight through and then raises a change under the
 * property's name, even when unchanged; this facade stores and checks nothing itself.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities.OAuth;

namespace VALNEVIK.Huxley.UI.Model.Facades.Authorisation
{
    public class UIOAuthCredentials : UIObject<IOAuthCredentials>
    {
        public UIOAuthCredentials()
        {
        }

        public UIOAuthCredentials(IOAuthCredentials credentials) : base(credentials)
        {
        }

        public string UserName
        {
            get => BusinessObject.UserName;
            set { BusinessObject.UserName = value; OnPropertyChanged(nameof(UserName)); }
        }

        public string Password
        {
            get => BusinessObject.Password;
            set { BusinessObject.Password = value; OnPropertyChanged(nameof(Password)); }
        }

        public bool RememberMe
        {
            get => BusinessObject.RememberMe;
            set { BusinessObject.RememberMe = value; OnPropertyChanged(nameof(RememberMe)); }
        }
    }
}
