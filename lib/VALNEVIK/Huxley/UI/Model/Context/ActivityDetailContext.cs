using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of an activity screen: holds the activity with its current and previous year
    /// registers, and saves them together.
    /// </summary>
    public class ActivityDetailContext : UIContext, IActivityDetailContext
    {
        private IActivityDetailContainer _container;

        public ActivityDetailContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ActivityDetailContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>The stored activity with its registers of the two years; null when no such activity is stored.</summary>
        public IActivityDetailContainer GetContainerObject(int activityId, int currentYearIndex, int previousYearIndex)
        {
            var activity = CreateService<IIntActivityService>().GetItemById(activityId);
            _container = activity == null ? null : CreateContainer(activity, currentYearIndex, previousYearIndex);
            return _container;
        }

        public IActivityDetailContainer GetNewContainerObject(int currentYearIndex, int previousYearIndex)
        {
            _container = CreateContainer(CreateService<IIntActivityService>().GetNewItem(), currentYearIndex, previousYearIndex);
            return _container;
        }

        public IActivityDetailContainer GetContainerObject()
        {
            return _container;
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>
        /// Asks the screens to fill the container, lets them answer its validation messages, then
        /// saves the activity and its registers. An hourly activity's unit is named from the container.
        /// </summary>
        public SaveResult ProcessContainerObject()
        {
            var container = _container;
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults);
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }

            var activity = container.Activity;
            if (activity.UnitType == ActivityUnit.Hour)
            {
                activity.UnitDescription = container.UnitDescription;
            }
            var activityService = CreateService<IIntActivityService>();
            var saved = activity.IsNew ? activityService.InsertItem(activity) : activityService.UpdateItem(activity);

            var registersService = CreateService<IIntTimeBillingTaskRegistersService>();
            if (container.IsDeleteRegisters)
            {
                registersService.DeleteActivityRegisters(saved.Id);
            }
            foreach (var registers in container.TimeBillingTaskRegistersList.Where(r => r != null))
            {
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

            container.Activity = saved;
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = saved };
        }

        private IActivityDetailContainer CreateContainer(IActivity activity, int currentYearIndex, int previousYearIndex)
        {
            var service = CreateService<IIntTimeBillingTaskRegistersService>();
            var fiscalYear = AccountingProperties.CurrentFiscalYear;
            return new ActivityDetailContainer(activity,
                service.GetYearRegisters(activity.Id, fiscalYear + currentYearIndex),
                service.GetYearRegisters(activity.Id, fiscalYear + previousYearIndex));
        }
    }
}
