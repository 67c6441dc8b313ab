/*
 * Loads an activity slip into the session's Container, together with its activity and the next
 * slip id from the slip service, or starts a new slip. Saving inserts or updates the slip. Each
 * load replaces Container, so the context holds one slip at a time.
 */
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of an activity slip screen: holds the slip with its activity and saves it.</summary>
    public class ActivitySlipContext : ContainerProcessContext<IActivitySlipContainer>, IActivitySlipContext
    {
        public ActivitySlipContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ActivitySlipContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The stored slip with its activity; null when no such slip is stored.</summary>
        public IActivitySlipContainer GetContainerObject(int activitySlipId)
        {
            var service = CreateService<IIntActivitySlipService>();
            var slip = service.GetItemById(activitySlipId);
            // When no slip has the id, Container becomes null; a slip that is found is held with
            // the activity its ActivityId refers to.
            Container = slip == null ? null : new ActivitySlipContainer(slip, CreateService<IIntActivityService>().GetItemById(slip.ActivityId), service.GetNextSlipId());
            return Container;
        }

        public IActivitySlipContainer GetNewContainerObject()
        {
            var service = CreateService<IIntActivitySlipService>();
            // A new slip starts with no activity in the container.
            Container = new ActivitySlipContainer(service.GetNewItem(), null, service.GetNextSlipId());
            return Container;
        }

        protected override object SaveContainer(IActivitySlipContainer container)
        {
            var service = CreateService<IIntActivitySlipService>();
            var slip = container.ActivitySlip;
            // The slip the service returns is the save result, so the caller gets the stored
            // version, including any new id.
            return slip.IsNew ? service.InsertItem(slip) : service.UpdateItem(slip);
        }
    }
}
