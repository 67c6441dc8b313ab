using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring general journal, recorded again from its lines; its id is the schedule's action id.</summary>
    public interface IGeneralAccountingEventTemplate : IBusinessEventTemplate
    {
        string Memo { get; set; }
        bool IsTaxInclusive { get; set; }
        bool UseCustomNumber { get; set; }
        string CustomNumber { get; set; }
        bool UpdateTemplateOnSave { get; set; }
        IList<IGeneralAccountingEventLine> Lines { get; set; }
    }
}
