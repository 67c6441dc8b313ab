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
    /// <summary>A bill (a negative total is a return or debit): it is owed to the supplier until paid.</summary>
    public class PurchaseEvent : Purchase, IPurchaseEvent, IAgedTransactionItem, IBillLookup
    {
        public bool IsHistorical { get; set; }
        public bool IsReversal { get; set; }
        /// <summary>The purchase this reversal reverses, while it is entered; recorded, the two are settled against each other.</summary>
        [JsonIgnore]
        public int? ReversedId { get; set; }
        public bool IsForeignPurchase => ForeignCurrencyId.HasValue;
        public bool TaxablePaymentsReporting { get; set; }
        public List<GeneralJournalLine> PostedLines { get; set; } = new List<GeneralJournalLine>();
        /// <summary>The clearing account the receipt of the order the bill is made from credited; what was received is debited to it.</summary>
        public int? ClearingAccountId { get; set; }
        /// <summary>That receipt: what each of its lines took in is what the bill clears.</summary>
        public int? ReceiveItemEventId { get; set; }
        public bool IsOpen => BalanceDue != 0;
        public decimal? CurrencyExchangeRate { get; set; }
        public string ForeignCurrencyCode { get; set; }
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
        public bool IsOverpaid => BalanceDue < 0;
        [JsonIgnore]
        IList<IPurchaseEventLine> IPurchaseEvent.Lines => new PurchaseLineView<IPurchaseEventLine>(Lines);
        int IAgedTransactionItem.RecordId => Id;
        int IAgedTransactionItem.CardId => CardId ?? 0;
        string IAgedTransactionItem.Number => PurchaseNumber;
        DateTime IAgedTransactionItem.Date => DateOccurred;
        decimal IAgedTransactionItem.Amount => TotalAmount;
        string IBillLookup.BillNumber => PurchaseNumber;
        string IBillLookup.SupplierInvoice => SupplierInvoiceNumber;
    }
}
