using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>A purchases record on screen (such as a bill payment) that names its supplier's card.</summary>
    public interface UIPurchasesEvent
    {
        UICard Card { get; }
    }
}
