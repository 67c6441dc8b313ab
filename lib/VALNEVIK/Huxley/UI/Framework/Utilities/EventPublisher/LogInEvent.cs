/*
 * Log-in event that carries the user name, exposed under both UserName and Username.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    public class LogInEvent : ILogInEvent
    {
        public LogInEvent(string userName)
        {
            UserName = userName;
        }

        public string UserName { get; }

        public string Username => UserName;
    }
}
