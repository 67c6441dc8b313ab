/*
 * Declares an activity detail screen context that loads and saves containers through the container
 * process.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IActivityDetailContext : IUIContext, IUIContainerProcessContext
    {
        /// <summary>
        /// The two year indexes are passed along with the activity when a container is loaded by id
        /// or created new.
        /// </summary>
        IActivityDetailContainer GetContainerObject(int activityId, int currentYearIndex, int previousYearIndex);
        IActivityDetailContainer GetNewContainerObject(int currentYearIndex, int previousYearIndex);
        IActivityDetailContainer GetContainerObject();
    }
}
