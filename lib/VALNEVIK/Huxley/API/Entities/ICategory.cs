using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A category that transactions are tagged with, such as a branch or division.</summary>
    public interface ICategory : IAggregateRoot
    {
        string Identifier { get; set; }
        string Name { get; set; }
        bool IsActive { get; set; }
    }
}
