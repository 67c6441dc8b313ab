/*
 * Binds the authorise payment form's user name, password and authorisation code to the wrapped
 * IAuthorisePayment. Each write goes straight to the wrapped object and then raises a change under
 * the property's name, even when the value is unchanged; nothing is stored or checked here.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive
{
    public class UIAuthorisePayment : UIObject<IAuthorisePayment>
    {
        public UIAuthorisePayment()
        {
        }

        public UIAuthorisePayment(IAuthorisePayment payment) : base(payment)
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

        public string AuthorisationCode
        {
            get => BusinessObject.AuthorisationCode;
            set { BusinessObject.AuthorisationCode = value; OnPropertyChanged(nameof(AuthorisationCode)); }
        }
    }
}
