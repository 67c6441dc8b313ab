/*
 * Wraps a quote and chooses a typed quote line wrapper for each line. Header, subtotal and freight
 * lines are chosen by line type, and the rest by the layout that KindOf reports. Each branch casts
 * the line to the matching quote interface.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A quote: prices offered to a customer, made an order or an invoice later.</summary>
    public class UISaleQuote : UIEnterSale<ISaleQuote, UISaleQuoteLineBase>
    {
        public UISaleQuote()
        {
        }

        public UISaleQuote(ISaleQuote businessObject) : base(businessObject)
        {
        }

        /// <summary>
        /// This is a fixed literal label, the same for every quote.
        /// </summary>
        public override string SaleType => "Quote";

        protected override UISaleQuoteLineBase WrapLine(ISaleLineBase line)
        {
            switch (line.LineType)
            {
                case EnterSalesLineTypes.Header:
                    return new UISaleQuoteHeaderLine((ISaleQuoteHeaderLine)line);
                case EnterSalesLineTypes.SubTotal:
                    return new UISaleQuoteSubTotalLine((ISaleQuoteSubTotalLine)line);
                case EnterSalesLineTypes.Freight:
                    // Freight lines get the plain financial wrapper with the line left uncast,
                    // whatever the layout.
                    return new UISaleQuoteFinancialLine(line);
            }
            switch (KindOf(line))
            {
                case LayoutType.Item:
                    return new UISaleQuoteItemLine((ISaleQuoteItemLine)line);
                case LayoutType.TimeBilling:
                    return new UISaleQuoteTimeBillingLine((ISaleQuoteTimeBillingLine)line);
                default:
                    return new UISaleQuoteLine((ISaleQuoteFinancialLine)line);
            }
        }
    }
}
