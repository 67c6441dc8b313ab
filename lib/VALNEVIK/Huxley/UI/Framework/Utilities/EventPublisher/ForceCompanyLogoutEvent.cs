namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    public class ForceCompanyLogoutEvent : IForceCompanyLogoutEvent
    {
        public ForceCompanyLogoutEvent(string source)
        {
            Source = source;
        }

        public string Source { get; }

        /// <summary>The file to open once the forced close is done; none unless set.</summary>
        public string CompanyFileToOpen { get; set; }
    }
}
