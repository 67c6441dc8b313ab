/*
 * Loads an activity into a container kept as the session's Container, together with its time
 * billing registers for two fiscal years given as offsets from the current one. It saves the
 * activity and its registers together. The activity is written first, so a new activity already
 * has an id when its registers are written under it. One save can also wipe the stored registers
 * and write them all again.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of an activity screen: holds the activity with its current and previous year
    /// registers, and saves them together.
    /// </summary>
    public class ActivityDetailContext : ContainerProcessContext<IActivityDetailContainer>, IActivityDetailContext
    {
        public ActivityDetailContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ActivityDetailContext(IUIContext session) : base(session)
        {
        }

        /// <summary>The stored activity with its registers of the two years; null when no such activity is stored.</summary>
        public IActivityDetailContainer GetContainerObject(int activityId, int currentYearIndex, int previousYearIndex)
        {
            var activity = CreateService<IIntActivityService>().GetItemById(activityId);
            // Container is replaced even when the lookup finds nothing, so it never keeps an
            // activity from an earlier call.
            Container = activity == null ? null : CreateContainer(activity, currentYearIndex, previousYearIndex);
            return Container;
        }

        public IActivityDetailContainer GetNewContainerObject(int currentYearIndex, int previousYearIndex)
        {
            Container = CreateContainer(CreateService<IIntActivityService>().GetNewItem(), currentYearIndex, previousYearIndex);
            return Container;
        }

        /// <summary>Saves the activity, then its registers under its id. An hourly activity's unit is named from the container.</summary>
        protected override object SaveContainer(IActivityDetailContainer container)
        {
            var activity = container.Activity;
            // Only hourly activities take the unit description from the container; activities of
            // other unit types keep the description they already hold.
            if (activity.UnitType == ActivityUnit.Hour)
            {
                activity.UnitDescription = container.UnitDescription;
            }
            var activityService = CreateService<IIntActivityService>();
            // From here on the code uses the activity the service returns, because a new activity
            // gets its id only when it is inserted, and the registers need that id.
            var saved = activity.IsNew ? activityService.InsertItem(activity) : activityService.UpdateItem(activity);

            var registersService = CreateService<IIntTimeBillingTaskRegistersService>();
            // With IsDeleteRegisters, every stored register of the activity is removed first. Each
            // register below must then be inserted again, even one that was not new.
            if (container.IsDeleteRegisters)
            {
                registersService.DeleteActivityRegisters(saved.Id);
            }
            // Null entries in the register list are skipped.
            foreach (var registers in container.TimeBillingTaskRegistersList.Where(r => r != null))
            {
                // The id is set on every register, so the registers of a new activity get the id
                // it was just given.
                registers.ActivityId = saved.Id;
                if (registers.IsNew || container.IsDeleteRegisters)
                {
                    registersService.InsertItem(registers);
                }
                else
                {
                    registersService.UpdateItem(registers);
                }
            }

            // The container is left holding the saved activity, so the screen sees the stored
            // state, including a new id.
            container.Activity = saved;
            return saved;
        }

        private IActivityDetailContainer CreateContainer(IActivity activity, int currentYearIndex, int previousYearIndex)
        {
            var service = CreateService<IIntTimeBillingTaskRegistersService>();
            // The year indexes are offsets from the current fiscal year: 0 and -1 read this year's
            // registers and the previous year's.
            var fiscalYear = AccountingProperties.CurrentFiscalYear;
            return new ActivityDetailContainer(activity,
                service.GetYearRegisters(activity.Id, fiscalYear + currentYearIndex),
                service.GetYearRegisters(activity.Id, fiscalYear + previousYearIndex));
        }
    }
}
