using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A quote, order or bill being entered on the purchases screen.</summary>
    public interface IUIEnterPurchases : IUIPurchaseRegister, IUIObject
    {
        bool IsTaxInclusive { get; set; }
        bool IsCloning { get; set; }
        IEnumerable<IUIEnterPurchasesLineBase> GetLines();
        IUIEnterPurchasesLineBase GetFreightLine();
    }
}
