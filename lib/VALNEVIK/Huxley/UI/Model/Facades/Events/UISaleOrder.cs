/*
 * Wraps a sale order and chooses a typed order line wrapper for each line. Header, subtotal and
 * freight lines are chosen by line type, and the rest by the layout that KindOf reports. Each
 * branch casts the line to the matching order interface.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An order: a sale promised to the customer, made an invoice later.</summary>
    public class UISaleOrder : UIEnterSale<ISaleOrder, UISaleOrderLineBase>
    {
        public UISaleOrder()
        {
        }

        public UISaleOrder(ISaleOrder businessObject) : base(businessObject)
        {
        }

        /// <summary>
        /// This is a fixed literal label, the same for every order.
        /// </summary>
        public override string SaleType => "Order";

        protected override UISaleOrderLineBase WrapLine(ISaleLineBase line)
        {
            switch (line.LineType)
            {
                case EnterSalesLineTypes.Header:
                    return new UISaleOrderHeaderLine((ISaleOrderHeaderLine)line);
                case EnterSalesLineTypes.SubTotal:
                    return new UISaleOrderSubTotalLine((ISaleOrderSubTotalLine)line);
                case EnterSalesLineTypes.Freight:
                    // Freight lines get the plain financial wrapper with the line left uncast,
                    // whatever the layout.
                    return new UISaleOrderFinancialLine(line);
            }
            switch (KindOf(line))
            {
                case LayoutType.Item:
                    return new UISaleOrderItemLine((ISaleOrderItemLine)line);
                case LayoutType.TimeBilling:
                    return new UISaleOrderTimeBillingLine((ISaleOrderTimeBillingLine)line);
                default:
                    return new UISaleOrderLine((ISaleOrderFinancialLine)line);
            }
        }
    }
}
