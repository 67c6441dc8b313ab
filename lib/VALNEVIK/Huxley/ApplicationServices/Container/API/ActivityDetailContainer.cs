/*
 * Bundles an activity with its current-year and previous-year task registers. The constructor also
 * places both registers in a list, so code can reach them either one by one or as a collection.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class ActivityDetailContainer : IActivityDetailContainer
    {
        public ActivityDetailContainer(IActivity activity, ITimeBillingTaskRegisters currentYear, ITimeBillingTaskRegisters previousYear)
        {
            Activity = activity;
            CurrentYearTimeBillingTaskRegisters = currentYear;
            PreviousYearTimeBillingTaskRegisters = previousYear;
            // The list holds current then previous at indexes 0 and 1; a null argument is stored
            // in the list as null.
            TimeBillingTaskRegistersList = new List<ITimeBillingTaskRegisters> { currentYear, previousYear };
        }

        public IActivity Activity { get; set; }
        /// <summary>
        /// A flag for the caller to read; nothing in this class acts on it.
        /// </summary>
        public bool IsDeleteRegisters { get; set; }
        /// <summary>
        /// Settable, so after a replacement it can stop matching the two get-only register
        /// properties.
        /// </summary>
        public List<ITimeBillingTaskRegisters> TimeBillingTaskRegistersList { get; set; }
        public string UnitDescription { get; set; }
        /// <summary>
        /// Get-only; this and the next property are fixed by the constructor.
        /// </summary>
        public ITimeBillingTaskRegisters CurrentYearTimeBillingTaskRegisters { get; }
        public ITimeBillingTaskRegisters PreviousYearTimeBillingTaskRegisters { get; }
    }
}
