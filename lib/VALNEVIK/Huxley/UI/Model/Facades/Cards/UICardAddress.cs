using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A card's addresses, each knowing its place (1 for the first) on the card.</summary>
    public class UICardAddress
    {
        private readonly ICard _card;

        public UICardAddress(ICard card)
        {
            _card = card;
        }

        public IEnumerable<IAddress> Addresses => _card.Addresses?.Select(a => { a.Value.AddressIndex = a.Key; return a.Value; }).ToList();
    }
}
