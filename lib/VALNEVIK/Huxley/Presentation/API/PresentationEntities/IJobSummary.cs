/*
 * Read-only job row whose nullable ParentJobId names a parent job when there is one.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IJobSummary
    {
        int Id { get; }
        string Identifier { get; }
        string Name { get; }
        int? ParentJobId { get; }
        bool IsActive { get; }
    }
}
