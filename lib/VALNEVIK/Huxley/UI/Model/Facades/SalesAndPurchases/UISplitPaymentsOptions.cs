/*
 * Wraps a SplitPaymentsOptions object for binding. Every property reads from the wrapped object
 * and, when set, writes into it before raising its change notification, so the wrapped object
 * always holds the latest values.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UISplitPaymentsOptions : UIObject<SplitPaymentsOptions>
    {
        public UISplitPaymentsOptions()
        {
        }

        public UISplitPaymentsOptions(SplitPaymentsOptions options) : base(options)
        {
        }

        public SplitPaymentsFakeDoorTestingEventType EventType
        {
            get { return BusinessObject.EventType; }
            set { BusinessObject.EventType = value; OnPropertyChanged(nameof(EventType)); }
        }

        /// <summary>
        /// Nullable, so the chosen part-payment option can be left unset; no range is checked here.
        /// </summary>
        public int? PartPaymentOptionIndex
        {
            get { return BusinessObject.PartPaymentOptionIndex; }
            set { BusinessObject.PartPaymentOptionIndex = value; OnPropertyChanged(nameof(PartPaymentOptionIndex)); }
        }

        public string PartPaymentOptionContent
        {
            get { return BusinessObject.PartPaymentOptionContent; }
            set { BusinessObject.PartPaymentOptionContent = value; OnPropertyChanged(nameof(PartPaymentOptionContent)); }
        }

        /// <summary>
        /// Stored as given, including null or empty text.
        /// </summary>
        public string FreeText
        {
            get { return BusinessObject.FreeText; }
            set { BusinessObject.FreeText = value; OnPropertyChanged(nameof(FreeText)); }
        }
    }
}
