/*
 * Contract for paying a supplier: the date, the card, the amount in local and optional foreign
 * currency with its code and rate, cheque and remittance state, bank text and the lines that apply
 * the payment.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A payment to a supplier out of an account, applied over their open bills and orders.</summary>
    public interface IPayBillEvent : IBusinessEventBase, IBaseTransferEvent
    {
        /// <summary>
        /// Redeclared with new to gain a setter over the base EventId.
        /// </summary>
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        /// <summary>
        /// Get-only, so the amount cannot be replaced by assignment through this interface.
        /// </summary>
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        string Address { get; set; }
        string StatementText { get; set; }
        string ReferenceNZ { get; set; }
        string ParticularsNZ { get; set; }
        string CodeNZ { get; set; }
        bool ChequeAlreadyPrinted { get; set; }
        DocumentAction RemittanceStatus { get; set; }
        Guid? UID { get; set; }
        /// <summary>
        /// Get-only, so the line list cannot be replaced through this interface, only changed
        /// through the list itself.
        /// </summary>
        IList<IPayBillEventLineBase> Lines { get; }
    }
}
