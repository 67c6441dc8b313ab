using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A copy of a recurring transaction made out to a card, which may be copied once for each card chosen.</summary>
    public interface IUICreateCopyWithCard : IUICreateCopyBase
    {
        UICardLookup Card { get; set; }
    }
}
