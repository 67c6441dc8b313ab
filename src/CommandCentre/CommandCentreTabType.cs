/*
 * An enum of the Command Centre's tabs, numbered from zero in declared order.
 */
namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    /// <summary>The tabs of the Command Centre.</summary>
    public enum CommandCentreTabType
    {
        /// <summary>
        /// As the first member, Unknown is zero and the default of any unset tab value.
        /// </summary>
        Unknown,
        Home,
        Accounts,
        Banking,
        Sales,
        TimeBilling,
        Purchases,
        Payroll,
        Inventory,
        CardFile
    }
}
