/*
 * Read-only category row whose IsActive flag runs opposite in sense to the IsInactive used by
 * cards.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface ICategorySummary
    {
        int Id { get; }
        string Identifier { get; }
        string Name { get; }
        bool IsActive { get; }
    }
}
