using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Bundles an activity slip with its activity, the next event id and an optional wages payroll
    /// category.
    /// </summary>
    public class ActivitySlipContainer : IActivitySlipContainer
    {
        public ActivitySlipContainer(IActivitySlip activitySlip, IActivity activity, string nextEventId)
        {
            ActivitySlip = activitySlip;
            Activity = activity;
            NextEventId = nextEventId;
        }

        public IActivitySlip ActivitySlip { get; set; }
        /// <summary>
        /// Activity and NextEventId are fixed at construction; ActivitySlip can be replaced.
        /// </summary>
        public IActivity Activity { get; }
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IWagesPayrollCategory WagesPayrollCategory { get; set; }
        public string NextEventId { get; }
    }
}
