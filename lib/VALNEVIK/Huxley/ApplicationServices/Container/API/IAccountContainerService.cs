/*
 * Adds no members; it only joins IServiceBase with deleting.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IAccountContainerService : IServiceBase, IDeletingService
    {
    }
}
