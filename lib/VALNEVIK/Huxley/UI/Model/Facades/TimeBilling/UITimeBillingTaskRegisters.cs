/*
 * Wraps one year of task registers and builds one UITimeBillingTaskRegister per register, once, at
 * construction, keeping the source's order.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>An activity's twelve monthly registers of one financial year.</summary>
    public class UITimeBillingTaskRegisters : UIEntity<ITimeBillingTaskRegisters>
    {
        public UITimeBillingTaskRegisters()
        {
        }

        public UITimeBillingTaskRegisters(ITimeBillingTaskRegisters registers) : base(registers)
        {
            // Replaces the initializer's empty list with wrappers made here. The parameterless
            // constructor leaves RegisterList empty, and registers added to the source later are
            // not picked up.
            RegisterList = registers.Registers.Select(r => new UITimeBillingTaskRegister(r)).ToList();
        }

        public int Year => BusinessObject.Year;

        public List<UITimeBillingTaskRegister> RegisterList { get; } = new List<UITimeBillingTaskRegister>();
    }
}
