/*
 * Contract for a currency: its code, visibility, active state and a manually set exchange rate.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A currency the company trades in.</summary>
    public interface ICurrency : IAggregateRoot
    {
        string Code { get; set; }
        bool IsVisible { get; set; }
        bool IsActive { get; set; }
        decimal ManualExchangeRate { get; set; }
    }
}
