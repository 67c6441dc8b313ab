/*
 * Immutable log-out event that carries a web-session revocation flag and a source string.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    public class LogOutEvent : ILogOutEvent
    {
        public LogOutEvent(bool revokeWebSession, string source)
        {
            RevokeWebSession = revokeWebSession;
            Source = source;
        }

        public bool RevokeWebSession { get; }

        public string Source { get; }
    }
}
