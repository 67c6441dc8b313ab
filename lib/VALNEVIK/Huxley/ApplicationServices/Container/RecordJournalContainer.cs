/*
 * Holds a general accounting event with its next event id, a custom number option, template flags
 * and an action id; IsFinanciallyEditable starts true.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class RecordJournalContainer : IRecordJournalContainer
    {
        public IGeneralAccountingEvent GeneralAccountingEvent { get; set; }
        public string NextEventId { get; set; }
        public bool IsFinanciallyEditable { get; set; } = true;
        /// <summary>
        /// CustomNumber sits beside this flag and starts null.
        /// </summary>
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public int ActionId { get; set; }
        public bool IsInEditTemplateMode { get; set; }
    }
}
