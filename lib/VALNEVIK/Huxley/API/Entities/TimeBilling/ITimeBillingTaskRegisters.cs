using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>An activity's monthly registers of one financial year.</summary>
    public interface ITimeBillingTaskRegisters : IAggregateRoot
    {
        int ActivityId { get; set; }
        int Year { get; }
        IEnumerable<ITimeBillingTaskRegister> Registers { get; }
    }
}
