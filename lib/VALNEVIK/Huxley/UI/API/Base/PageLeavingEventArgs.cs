using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>An assistant page being left, forward or back; cancelling keeps it open.</summary>
    public class PageLeavingEventArgs : CancelEventArgs
    {
        public PageLeavingEventArgs(MovingDirection moving)
        {
            Moving = moving;
        }

        public MovingDirection Moving { get; }
    }
}
