/*
 * Holds sign-on details typed in for the online service. The constructor always supplies a private
 * CloudSignOn, a plain property bag, as the wrapped object. UserName, Password and RememberMe
 * therefore live only in that in-memory bag. Each setter stores into it and raises a notification
 * under the same name.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Collaboration
{
    public class UICloudSignOn : UIObject<IUICloudSignOn>
    {
        public UICloudSignOn() : base(new CloudSignOn())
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

        /// <summary>
        /// Private implementation of IUICloudSignOn with no logic; it cannot be created outside
        /// this class, so each instance comes only from the constructor above.
        /// </summary>
        private class CloudSignOn : IUICloudSignOn
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public bool RememberMe { get; set; }
        }
    }
}
