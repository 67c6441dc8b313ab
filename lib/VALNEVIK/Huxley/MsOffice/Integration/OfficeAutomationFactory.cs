using VALNEVIK.Huxley.MsOffice.Integration.MailMerge;

namespace VALNEVIK.Huxley.MsOffice.Integration
{
    /// <summary>Makes the helpers that work through the office programs.</summary>
    public static class OfficeAutomationFactory
    {
        public static IMailMergeProvider CreateMailMergeProvider()
        {
            return new WordMailMergeProvider();
        }
    }
}
