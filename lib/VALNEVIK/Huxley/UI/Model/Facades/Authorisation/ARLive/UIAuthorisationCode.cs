/*
 * Binds an authorisation code's Code to the wrapped IAuthorisationCode, writing straight through
 * and raising a change on every write.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive
{
    public class UIAuthorisationCode : UIObject<IAuthorisationCode>
    {
        public UIAuthorisationCode()
        {
        }

        public UIAuthorisationCode(IAuthorisationCode code) : base(code)
        {
        }

        public string Code
        {
            get => BusinessObject.Code;
            set { BusinessObject.Code = value; OnPropertyChanged(nameof(Code)); }
        }
    }
}
