/*
 * An invoice that also serves as an aged transaction item, an invoice lookup and a holder of a
 * settable UID. Amount and EffectiveTaxAmount are worked out on each read from Lines when there
 * are any, and otherwise from the stored Subtotal and TaxTotal. AllocatedAmount and PaidToDate
 * both read and write AmountPaid, so a payment set through either changes BalanceDue and IsOpen.
 * Payment schedules are held as concrete InvoicePaymentSchedule objects and copied in through
 * PaymentSchedules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An invoice (a negative total is a return): it is owed by the customer until paid.</summary>
    public class SaleEvent : Sale, ISaleEvent, IAgedTransactionItem, IInvoiceLookup, IEntityUidSupport
    {
        public bool IsHistorical { get; set; }
        /// <summary>The sale this reversal reverses, while it is entered; recorded, the two are settled against each other.</summary>
        [JsonIgnore]
        public int? ReversedId { get; set; }
        public bool CanApplySurcharge { get; set; } = true;
        public int? OnlinePaymentMethod { get; set; }
        public bool CanApplyBPay { get; set; }
        public List<GeneralJournalLine> PostedLines { get; set; } = new List<GeneralJournalLine>();
        /// <summary>
        /// True for any nonzero balance, so an overpaid invoice with a negative balance also counts
        /// as open.
        /// </summary>
        public bool IsOpen => BalanceDue != 0;
        public string ForeignCurrencyCode { get; set; }
        public List<InvoicePaymentSchedule> Schedules { get; set; } = new List<InvoicePaymentSchedule>();
        [JsonIgnore]
        public IList<IInvoicePaymentSchedule> PaymentSchedules
        {
            // Returns a new list on every read, so adding to the returned list leaves Schedules
            // unchanged.
            get { return Schedules.Cast<IInvoicePaymentSchedule>().ToList(); }
            // Copies each incoming schedule into a new InvoicePaymentSchedule stamped with this
            // sale's current Id, and null becomes an empty list. Setting it before Id is assigned
            // stamps 0 on every schedule.
            set { Schedules = (value ?? new List<IInvoicePaymentSchedule>()).Select(s => new InvoicePaymentSchedule { SaleEventId = Id, InstallmentNumber = s.InstallmentNumber, Description = s.Description, Type = s.Type, ReceivableAmount = s.ReceivableAmount, ReceivedAmount = s.ReceivedAmount, DueDate = s.DueDate, ScheduleStatus = s.ScheduleStatus }).ToList(); }
        }
        public TransactionSourceOption? TransactionSource { get; set; }
        public bool UseSuppliedUid { get; set; }
        /// <summary>
        /// Setting null stores Guid.Empty, which then reads back as null.
        /// </summary>
        Guid? IEntityUidSupport.UID { get => UID; set => Uid = value ?? Guid.Empty; }
        public int? MerchantFeeId { get; set; }
        public decimal? MerchantFeeAmount { get; set; }
        [JsonIgnore]
        IList<ISaleEventLine> ISaleEvent.Lines => new SaleLineView(Lines);
        [JsonIgnore]
        public MutableAmount Amount => new MutableAmount(() => (Lines.Any() ? Lines.Sum(l => l.Amount) : Subtotal) - (IsTaxInclusive ? EffectiveTaxAmount.Value : 0), null);
        [JsonIgnore]
        public MutableAmount EffectiveTaxAmount => new MutableAmount(() => Lines.Any() ? Lines.Sum(l => l.TaxAmount) : TaxTotal, null);
        [JsonIgnore]
        public MutableAmount AllocatedAmount => new MutableAmount(() => AmountPaid, v => AmountPaid = v);
        [JsonIgnore]
        public MutableAmount PaidToDate => AllocatedAmount;
        public decimal? AmountForeign { get; set; }
        public decimal EffectiveTaxAmountForeign { get; set; }
        public decimal AllocatedAmountForeign { get; set; }
        public decimal PaidToDateForeign => AllocatedAmountForeign;
        public bool IsForeignSale => ForeignCurrencyId != null;
        public bool IsOverpaid => BalanceDue < 0;
        int IAgedTransactionItem.RecordId => Id;
        /// <summary>
        /// A missing CardId is reported as 0.
        /// </summary>
        int IAgedTransactionItem.CardId => CardId ?? 0;
        string IAgedTransactionItem.Number => InvoiceNumber;
        DateTime IAgedTransactionItem.Date => DateOccurred;
        /// <summary>
        /// Ages by the stored TotalAmount, not by the computed Amount.
        /// </summary>
        decimal IAgedTransactionItem.Amount => TotalAmount;
    }
}
