/*
 * A general journal entry: date, memo, tax-inclusive, sale and purchase flags, optional UIDs and
 * its lines. Id zero marks an unsaved entry, and Lines starts empty.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class GeneralJournal : IGeneralAccountingEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public bool IsTaxInclusive { get; set; }
        public bool IsSale { get; set; }
        public bool IsPurchase { get; set; }
        public bool IsMigratedForeign { get; set; }
        public Guid? UID { get; set; }
        public Guid? LifecycleUID { get; set; }
        public IList<IGeneralAccountingEventLine> Lines { get; set; } = new List<IGeneralAccountingEventLine>();
    }
}
