/*
 * Wraps a bank account verification code so a screen can bind to it. Setting the code writes it
 * onto the wrapped object first and only then raises the change notification.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    public class UIVerifyBankAccountCode : UIObject<IUIVerifyBankAccountCode>
    {
        public UIVerifyBankAccountCode()
        {
        }

        public UIVerifyBankAccountCode(IUIVerifyBankAccountCode code) : base(code)
        {
        }

        public string VerificationCode
        {
            get { return BusinessObject.VerificationCode; }
            set { BusinessObject.VerificationCode = value; OnPropertyChanged(nameof(VerificationCode)); }
        }
    }
}
