using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>What every business event facade shows of its event, whatever facade base it derives from.</summary>
    public interface UIBusinessEvent
    {
        DateTime DateOccurred { get; }
    }
}
