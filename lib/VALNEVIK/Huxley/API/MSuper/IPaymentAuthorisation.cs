namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>An authorisation of a batch payment under way: the signed-in user's token, then the code sent to the user.</summary>
    public interface IPaymentAuthorisation
    {
        string AuthenticationToken { get; set; }
        string AuthorisationCode { get; set; }
    }
}
