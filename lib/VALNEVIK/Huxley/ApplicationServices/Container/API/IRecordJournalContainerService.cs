/*
 * Joins the base and deleting service contracts and adds no members.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IRecordJournalContainerService : IServiceBase, IDeletingService
    {
    }
}
