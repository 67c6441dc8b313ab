using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new bill is started: blank, from a schedule, or converting a quote or order.</summary>
    public interface IPurchaseEventResetParameters
    {
        int? CardId { get; set; }
        PurchaseBillLoadAction PurchaseBillLoadAction { get; set; }
        /// <summary>The schedule action, quote or order the bill is made from.</summary>
        int ReferenceId { get; set; }
        /// <summary>The quote or order already loaded, when the screen has it.</summary>
        object ReferenceObject { get; set; }
        LayoutType SessionLayout { get; set; }
    }
}
