using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>What the whole program shares, whichever company file is open.</summary>
    public static class UIContext
    {
        public static EventPublisher EventPublisher { get; } = new EventPublisher();
    }
}
