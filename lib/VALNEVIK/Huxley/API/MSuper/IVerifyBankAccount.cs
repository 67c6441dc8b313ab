namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>A bank account verification sent to the superannuation clearing house: the sign-in token, the code the bank sent, and the answer.</summary>
    public interface IVerifyBankAccount
    {
        string Token { get; set; }
        string Code { get; set; }
        VerifyBankAccountStatus Status { get; set; }
    }
}
