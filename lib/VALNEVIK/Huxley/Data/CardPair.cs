/*
 * Holds two cards as a primary and secondary pair; neither starts with a value.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CardPair : ICardPair
    {
        public ICard PrimaryCard { get; set; }
        public ICard SecondaryCard { get; set; }
    }
}
