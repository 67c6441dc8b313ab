namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>Whether a card is of a person or an organisation; None for a card not told yet.</summary>
    public enum Designation
    {
        None,
        Individual,
        Organisation
    }
}
