using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line of a sale being entered: an amount, a heading or a subtotal.</summary>
    public interface IUIEnterSalesLineBase : IUIObject
    {
        string Description { get; set; }
        EnterSalesLineTypes LineType { get; }
        bool SuppressUIPropertyChanged { get; set; }
    }
}
