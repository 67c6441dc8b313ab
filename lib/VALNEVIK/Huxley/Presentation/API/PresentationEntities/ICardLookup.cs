using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A contact card row for lookups; a null currency is a local card.</summary>
    public interface ICardLookup : ILookupKey
    {
        CardType Type { get; }
        string Identifier { get; }
        string Name { get; }
        string Name2 { get; }
        string CompanyName { get; }
        string Abn { get; }
        string TaxIdNumber { get; }
        bool IsIndividual { get; }
        bool IsVisible { get; }
        int? ForeignCurrencyId { get; }
    }
}
