/*
 * Contract for a spend-money transaction: the paying account, the payee card, the date, the amount
 * in local and optional foreign currency, cheque and remittance state, bank statement text and the
 * lines the amount is split over.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Money paid out of an account (spend money), allocated over lines to other accounts.</summary>
    public interface ICashPaymentEvent : IBusinessEventBase
    {
        /// <summary>
        /// Redeclared with new to add a setter; a reference typed as IBusinessEventBase binds to
        /// the base member instead.
        /// </summary>
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? AccountId { get; set; }
        int? CardId { get; set; }
        int? CategoryId { get; set; }
        bool IsTaxInclusive { get; set; }
        decimal PaidAmount { get; set; }
        /// <summary>
        /// Foreign figures are nullable and go together with ForeignCurrencyId and
        /// CurrencyExchangeRate.
        /// </summary>
        decimal? PaidAmountForeign { get; set; }
        int? ForeignCurrencyId { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        DocumentAction RemittanceStatus { get; set; }
        bool ChequeAlreadyPrinted { get; set; }
        string StatementText { get; set; }
        string Address { get; set; }
        string ParticularsNZ { get; set; }
        string CodeNZ { get; set; }
        string ReferenceNZ { get; set; }
        bool TaxablePaymentsReporting { get; set; }
        Guid? UID { get; set; }
        Guid? LifecycleUID { get; set; }
        decimal? EffectiveTaxAmount { get; set; }
        /// <summary>
        /// Settable, so the whole line list can be replaced.
        /// </summary>
        IList<ICashPaymentEventLineBase> Lines { get; set; }
    }
}
