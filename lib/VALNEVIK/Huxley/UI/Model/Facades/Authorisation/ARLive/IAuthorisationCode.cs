namespace VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive
{
    /// <summary>The authorisation code a user was sent.</summary>
    public interface IAuthorisationCode
    {
        string Code { get; set; }
    }
}
