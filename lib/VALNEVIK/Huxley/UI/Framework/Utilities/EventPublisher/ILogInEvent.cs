namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>A user signed in to the online services.</summary>
    public interface ILogInEvent
    {
        string UserName { get; }
        string Username { get; }
    }
}
