/*
 * One card in the personalised letters selection list: its type, identifier, name, postal code and
 * last contacted date, which is null when none is recorded.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PersonalisedLettersCardSummary : IPersonalisedLettersCardSummary
    {
        public int Id { get; set; }
        public CardType Type { get; set; }
        public string CardIdentifier { get; set; }
        public string CardName { get; set; }
        public string PostalCode { get; set; }
        public DateTime? LastContactedDate { get; set; }
    }
}
