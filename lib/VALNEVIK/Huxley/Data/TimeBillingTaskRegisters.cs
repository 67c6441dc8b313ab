/*
 * A year of time billing task registers for one activity, held as a list that starts empty; IsNew
 * holds only while Id is 0.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class TimeBillingTaskRegisters : ITimeBillingTaskRegisters
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int ActivityId { get; set; }
        public int Year { get; set; }
        public List<TimeBillingTaskRegister> Registers { get; set; } = new List<TimeBillingTaskRegister>();

        /// <summary>
        /// Exposes the same list through the interface, so interface callers see the live registers
        /// without a copy being made.
        /// </summary>
        IEnumerable<ITimeBillingTaskRegister> ITimeBillingTaskRegisters.Registers => Registers;
    }
}
