/*
 * Wraps an invoice for sale entry and chooses a typed UI wrapper for each of its lines. WrapLine
 * sorts first by the line's own type and then, for the remaining lines, by the layout that KindOf
 * reports, casting each line to the matching invoice line interface. It also exposes the invoice's
 * online payment method and its BPay and surcharge flags.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice: a sale the customer owes until paid.</summary>
    public class UISaleEvent : UIEnterSale<ISaleEvent, UISaleEventLineBase>
    {
        public UISaleEvent()
        {
        }

        public UISaleEvent(ISaleEvent businessObject) : base(businessObject)
        {
        }

        public override string SaleType => "Invoice";

        protected override UISaleEventLineBase WrapLine(ISaleLineBase line)
        {
            // Header, subtotal and freight lines are chosen by their line type whatever the
            // layout. Freight gets the plain financial wrapper with the line left uncast.
            switch (line.LineType)
            {
                case EnterSalesLineTypes.Header:
                    return new UISaleEventHeaderLine((ISaleEventHeaderLine)line);
                case EnterSalesLineTypes.SubTotal:
                    return new UISaleEventSubTotalLine((ISaleEventSubTotalLine)line);
                case EnterSalesLineTypes.Freight:
                    return new UISaleEventFinancialLine(line);
            }
            switch (KindOf(line))
            {
                case LayoutType.Item:
                    return new UISaleEventItemLine((ISaleEventItemLine)line);
                case LayoutType.TimeBilling:
                    return new UISaleEventTimeBillingLine((ISaleEventTimeBillingLine)line);
                default:
                    // Any layout other than item or time billing falls through to the
                    // service-style line. The cast throws InvalidCastException if the line is not
                    // the financial line interface.
                    return new UISaleEventLine((ISaleEventFinancialLine)line);
            }
        }

        public LinkedPaymentProcessorType? OnlinePaymentMethod => (LinkedPaymentProcessorType?)BusinessObject.OnlinePaymentMethod;

        public bool CanApplyBPay => BusinessObject.CanApplyBPay;

        public bool CanApplySurcharge => BusinessObject.CanApplySurcharge;
    }
}
