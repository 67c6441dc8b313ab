namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    /// <summary>The verification code the bank sent for the account superannuation is paid from.</summary>
    public interface IUIVerifyBankAccountCode
    {
        string VerificationCode { get; set; }
    }
}
