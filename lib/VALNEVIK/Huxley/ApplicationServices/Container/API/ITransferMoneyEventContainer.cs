using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A transfer being recorded, with its numbering and the recurring template it comes from.</summary>
    public interface ITransferMoneyEventContainer : IObjectContainer
    {
        ITransferMoneyEvent TransferMoneyEvent { get; set; }
        string NextEventId { get; }
        bool UseCustomNumber { get; }
        string CustomNumber { get; }
        bool IsFinanciallyEditable { get; }
        bool IsInEditTemplateMode { get; set; }
        int ActionId { get; set; }
    }
}
