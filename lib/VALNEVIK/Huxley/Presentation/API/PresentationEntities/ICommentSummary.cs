/*
 * Read-only comment row: only an ID and its description text.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface ICommentSummary
    {
        int Id { get; }
        string Description { get; }
    }
}
