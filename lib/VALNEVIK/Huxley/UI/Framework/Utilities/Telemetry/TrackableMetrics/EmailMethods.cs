/*
 * Enumerates the ways an e-mail can be sent, for telemetry models to record.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>How an email was sent.</summary>
    public enum EmailMethods
    {
        Local,
        Native,
        Outlook,
        Online,
        OnlineEmailService,
        EmailServer,
        SmartEmail,
        Popeye
    }
}
