namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>The clearing house's answer to a bank account verification.</summary>
    public class VerifyBankAccountStatus
    {
        public string Message { get; set; }
    }
}
