using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A way goods are shipped.</summary>
    public interface IShippingMethod : IAggregateRoot
    {
        string Description { get; set; }
    }
}
