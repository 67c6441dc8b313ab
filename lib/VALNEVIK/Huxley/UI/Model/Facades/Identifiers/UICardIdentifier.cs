/*
 * Pairs one card with the identifiers offered for it. Both are set once in the constructor and
 * cannot change afterwards, so a different pairing needs a new instance.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Identifiers
{
    /// <summary>The contact identifiers offered for one card.</summary>
    public class UICardIdentifier
    {
        public UICardIdentifier(UIIdentifier identifiers, UICard card)
        {
            Identifiers = identifiers;
            Card = card;
        }

        public UIIdentifier Identifiers { get; }

        public UICard Card { get; }
    }
}
