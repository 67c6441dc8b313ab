namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>The open company file must be closed because its user could not be signed in.</summary>
    public interface IForceCompanyLogoutEvent
    {
        string Source { get; }
        string CompanyFileToOpen { get; }
    }
}
