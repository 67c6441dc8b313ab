/*
 * Defines a read-only lookup row for a card that letters can go to, keyed by the Id it inherits
 * from ILookupKey.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A card that letters can be written to.</summary>
    public interface IPersonalisedLettersCardSummary : ILookupKey
    {
        CardType Type { get; }
        string CardIdentifier { get; }
        string CardName { get; }
        string PostalCode { get; }
        /// <summary>
        /// Nullable, so a card may carry no last contacted date.
        /// </summary>
        DateTime? LastContactedDate { get; }
    }
}
