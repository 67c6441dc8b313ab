namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>Which part of a card its screen opens at; None for the card's first page.</summary>
    public enum CardDetailType
    {
        None
    }
}
