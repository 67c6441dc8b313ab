/*
 * Describes one payment of payroll liabilities: its date, account and card, memo and statement
 * text, whether its cheque is printed, the lines paid, and extra named properties.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A payment of payroll liabilities (tax, deductions, superannuation, employer expenses) accrued by recorded pays.</summary>
    public interface IPayLiabilityEvent : IBusinessEventBase
    {
        /// <summary>
        /// Hides the EventId of IBusinessEventBase with a string one that callers can set.
        /// </summary>
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        string Memo { get; set; }
        string StatementText { get; set; }
        bool ChequeAlreadyPrinted { get; set; }
        IList<IPayLiabilityEventLineBase> Lines { get; }
        IDictionary<string, PropertyObject> Properties { get; }
    }
}
