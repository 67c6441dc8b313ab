/*
 * Declares the identifier, name and flags a stock location carries, as an aggregate root.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A place where stock is kept.</summary>
    public interface ILocation : IAggregateRoot
    {
        string Identifier { get; set; }
        string Name { get; set; }
        bool IsVisible { get; set; }
        bool CannotSell { get; set; }
    }
}
