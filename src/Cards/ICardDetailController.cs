namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    /// <summary>The controller of the card screen, as other card screens know it.</summary>
    public interface ICardDetailController
    {
    }
}
