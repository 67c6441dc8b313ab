/*
 * Declares the read-only code, name and active flag a category row carries beyond its lookup key.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A category row for lookups.</summary>
    public interface ICategoryLookup : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsActive { get; }
    }
}
