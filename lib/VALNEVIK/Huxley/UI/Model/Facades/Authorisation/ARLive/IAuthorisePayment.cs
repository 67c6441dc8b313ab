namespace VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive
{
    /// <summary>The online sign-in and authorisation code that authorise a payment.</summary>
    public interface IAuthorisePayment
    {
        string UserName { get; set; }
        string Password { get; set; }
        string AuthorisationCode { get; set; }
    }
}
