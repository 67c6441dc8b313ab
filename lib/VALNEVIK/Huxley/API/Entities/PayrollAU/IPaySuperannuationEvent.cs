using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A payment of employees' superannuation accrued by recorded pays, from an account to their super funds.</summary>
    public interface IPaySuperannuationEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        new DateTime DateOccurred { get; set; }
        new string Memo { get; set; }
        int? AccountId { get; set; }
        bool IsReversal { get; }
        bool IsFinanciallyEditable { get; }
        IList<IPaySuperannuationEventLine> Lines { get; set; }
    }
}
