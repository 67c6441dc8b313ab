using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A general journal being recorded, with its numbering and the recurring template it comes from.</summary>
    public interface IRecordJournalContainer : IObjectContainer
    {
        IGeneralAccountingEvent GeneralAccountingEvent { get; set; }
        string NextEventId { get; }
        bool IsFinanciallyEditable { get; }
        bool UseCustomNumber { get; }
        string CustomNumber { get; }
        bool UpdateTemplateOnSave { get; set; }
        int ActionId { get; set; }
        bool IsInEditTemplateMode { get; set; }
    }
}
