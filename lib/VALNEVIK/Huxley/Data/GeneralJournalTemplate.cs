/*
 * A reusable general journal template: memo, tax and collected flags, custom-number options, save
 * settings and lines. Id zero marks an unsaved template, SaveChanges is nullable, and Lines starts
 * empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class GeneralJournalTemplate : IGeneralAccountingEventTemplate
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public bool? SaveChanges { get; set; }
        public bool IsCollected { get; set; }
        public string Memo { get; set; }
        public bool IsTaxInclusive { get; set; }
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public IList<IGeneralAccountingEventLine> Lines { get; set; } = new List<IGeneralAccountingEventLine>();
    }
}
