using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved comment for sales and purchases.</summary>
    public interface IComment : IAggregateRoot
    {
        string Description { get; set; }
    }
}
