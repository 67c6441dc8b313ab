using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An invoice (a negative total is a return): it is owed by the customer until paid.</summary>
    public class SaleEvent : Sale, ISaleEvent, IAgedTransactionItem, IInvoiceLookup
    {
        public bool IsHistorical { get; set; }
        public bool CanApplySurcharge { get; set; } = true;
        public List<GeneralJournalLine> PostedLines { get; set; } = new List<GeneralJournalLine>();
        public bool IsOpen => BalanceDue != 0;
        int IAgedTransactionItem.RecordId => Id;
        int IAgedTransactionItem.CardId => CardId ?? 0;
        string IAgedTransactionItem.Number => InvoiceNumber;
        DateTime IAgedTransactionItem.Date => DateOccurred;
        decimal IAgedTransactionItem.Amount => TotalAmount;
    }
}
