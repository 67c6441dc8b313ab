using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A tax code applied to transaction lines.</summary>
    public interface ITaxCode : IAggregateRoot
    {
        string Code { get; set; }
        string Description { get; set; }
    }
}
