/*
 * Declares an activity slip screen context: it gets a kept, new or stored slip container and saves
 * it through the container process.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IActivitySlipContext : IUIContext, IUIContainerProcessContext
    {
        IActivitySlipContainer GetContainerObject();
        IActivitySlipContainer GetNewContainerObject();
        IActivitySlipContainer GetContainerObject(int activitySlipId);
    }
}
