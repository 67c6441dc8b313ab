/*
 * Same contract as IActivityService, under a separate interface type.
 */
namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IIntActivityService : IActivityService
    {
    }
}
