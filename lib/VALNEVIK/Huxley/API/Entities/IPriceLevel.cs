using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named selling price level of items.</summary>
    public interface IPriceLevel : IAggregateRoot
    {
        string Name { get; set; }
        int Index { get; set; }
    }
}
