using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A general journal: lines of debits and credits to accounts that must balance.</summary>
    public interface IGeneralAccountingEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        bool IsTaxInclusive { get; set; }
        bool IsSale { get; set; }
        bool IsPurchase { get; set; }
        bool IsMigratedForeign { get; }
        Guid? UID { get; set; }
        Guid? LifecycleUID { get; set; }
        IList<IGeneralAccountingEventLine> Lines { get; set; }
    }
}
