/*
 * Read-only shipping method row: an ID and its description.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IShippingMethodSummary
    {
        int Id { get; }
        string Description { get; }
    }
}
