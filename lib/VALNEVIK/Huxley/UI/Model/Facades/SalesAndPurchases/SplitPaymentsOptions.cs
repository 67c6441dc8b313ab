using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The answer to the offer of paying invoices in parts: the option chosen and any comment.</summary>
    public class SplitPaymentsOptions
    {
        public SplitPaymentsFakeDoorTestingEventType EventType { get; set; }
        public int? PartPaymentOptionIndex { get; set; }
        public string PartPaymentOptionContent { get; set; }
        public string FreeText { get; set; }
    }
}
