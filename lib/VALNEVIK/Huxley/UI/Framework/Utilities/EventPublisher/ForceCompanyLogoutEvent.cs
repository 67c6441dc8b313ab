namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    public class ForceCompanyLogoutEvent : IForceCompanyLogoutEvent
    {
        public ForceCompanyLogoutEvent(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }
}
