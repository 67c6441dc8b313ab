using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>Activity slips billed together on an invoice: each slip with the units and amount billed of it.</summary>
    public interface IActivitySlipTransaction : IAggregateRoot
    {
        int? CustomerId { get; set; }
        DateTime ActivitySlipTransactionDate { get; set; }
        /// <summary>The invoice that bills the slips.</summary>
        int? SaleEventId { get; set; }
        IList<IActivitySlipTransactionLine> Lines { get; }
    }
}
