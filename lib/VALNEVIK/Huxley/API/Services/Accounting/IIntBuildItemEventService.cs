/*
 * Declares a build-item event service that adds no members to IBuildItemEventService.
 */
namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntBuildItemEventService : IBuildItemEventService
    {
    }
}
