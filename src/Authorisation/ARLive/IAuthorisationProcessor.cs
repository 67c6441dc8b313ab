namespace VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive
{
    /// <summary>Takes a payment through its authorisation: sign-in session, then the code sent to the user.</summary>
    public interface IAuthorisationProcessor
    {
        void BeginAuthorisation(string sessionToken);
        void VerifyAuthorisationCode(string authorisationCode);
        void ResendAuthorisationCode();
    }
}
