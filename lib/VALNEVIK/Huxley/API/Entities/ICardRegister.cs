using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A card's total of one month: sales for a customer, purchases for a supplier.</summary>
    public interface ICardRegister : IAggregateRoot
    {
        int CardId { get; set; }
        int Year { get; set; }
        MonthsOfYear Month { get; set; }
        decimal Amount { get; set; }
    }
}
