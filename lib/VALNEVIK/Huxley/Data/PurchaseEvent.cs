using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A bill (a negative total is a return or debit): it is owed to the supplier until paid.</summary>
    public class PurchaseEvent : Purchase, IPurchaseEvent, IAgedTransactionItem, IBillLookup
    {
        public bool IsHistorical { get; set; }
        public bool TaxablePaymentsReporting { get; set; }
        public List<GeneralJournalLine> PostedLines { get; set; } = new List<GeneralJournalLine>();
        public bool IsOpen => BalanceDue != 0;
        int IAgedTransactionItem.RecordId => Id;
        int IAgedTransactionItem.CardId => CardId ?? 0;
        string IAgedTransactionItem.Number => PurchaseNumber;
        DateTime IAgedTransactionItem.Date => DateOccurred;
        decimal IAgedTransactionItem.Amount => TotalAmount;
        string IBillLookup.BillNumber => PurchaseNumber;
        string IBillLookup.SupplierInvoice => SupplierInvoiceNumber;
        IEnumerable<IPurchaseEventLine> IPurchaseEvent.Lines => LineViews<IPurchaseEventLine>();
    }
}
