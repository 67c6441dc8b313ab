/*
 * Defines the contract that ActivityDetailContainer follows.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An activity and its history registers, saved together in one process.</summary>
    public interface IActivityDetailContainer : IObjectContainer
    {
        IActivity Activity { get; set; }
        bool IsDeleteRegisters { get; set; }
        /// <summary>
        /// Settable, unlike the two register properties below, so the list and those properties can
        /// differ.
        /// </summary>
        List<ITimeBillingTaskRegisters> TimeBillingTaskRegistersList { get; set; }
        string UnitDescription { get; set; }
        /// <summary>
        /// Get-only: the current-year and previous-year registers are fixed once the container is
        /// built.
        /// </summary>
        ITimeBillingTaskRegisters CurrentYearTimeBillingTaskRegisters { get; }
        ITimeBillingTaskRegisters PreviousYearTimeBillingTaskRegisters { get; }
    }
}
