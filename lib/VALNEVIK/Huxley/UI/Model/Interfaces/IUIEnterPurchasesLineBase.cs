using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line of a purchase being entered: an amount, a heading or a subtotal.</summary>
    public interface IUIEnterPurchasesLineBase : IUIObject
    {
        string Description { get; set; }
        EnterPurchasesLineTypes LineType { get; }
        bool SuppressUIPropertyChanged { get; set; }
    }
}
