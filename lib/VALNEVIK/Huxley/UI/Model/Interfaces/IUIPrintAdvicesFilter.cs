using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>Which payments a remittance advice run is for.</summary>
    public interface IUIPrintAdvicesFilter
    {
        PaymentTypeFilter PaymentType { get; set; }
    }
}
