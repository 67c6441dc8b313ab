/*
 * Task summary from the benefits service: a task count and action text.
 */
namespace VALNEVIK.Huxley.API.Services.Flare
{
    public interface IEmployeeBenefitsTaskSummary
    {
        int TaskCount { get; }
        string TaskAction { get; }
    }
}
