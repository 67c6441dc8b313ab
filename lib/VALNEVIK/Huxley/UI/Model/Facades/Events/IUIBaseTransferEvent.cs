using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A transaction moving money to or from a card, with its amount and that amount's currency.</summary>
    public interface IUIBaseTransferEvent
    {
        UIAmount Amount { get; }
    }
}
