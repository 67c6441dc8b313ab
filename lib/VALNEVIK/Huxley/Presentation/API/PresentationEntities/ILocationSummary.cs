/*
 * Read-only location row: integer Id, text LocationId, name and active flag.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface ILocationSummary
    {
        int Id { get; }
        string LocationId { get; }
        string Name { get; }
        bool IsActive { get; }
    }
}
