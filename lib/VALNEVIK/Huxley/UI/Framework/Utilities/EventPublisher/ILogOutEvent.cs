namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>The user is signed out of the online services.</summary>
    public interface ILogOutEvent
    {
        bool RevokeWebSession { get; }
        string Source { get; }
    }
}
