/*
 * Read-only tax code row: ID, code, description and a decimal rate.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface ITaxCodeSummary
    {
        int Id { get; }
        string Code { get; }
        string Description { get; }
        decimal Rate { get; }
    }
}
