using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase order being entered, with its lines by kind: headings, subtotals, items (on an item layout, or a hybrid one) and other amounts.</summary>
    public class UIPurchaseOrder : UIEnterPurchase<IPurchaseOrder, UIPurchaseOrderLineBase>
    {
        public UIPurchaseOrder()
        {
        }

        public UIPurchaseOrder(IPurchaseOrder businessObject) : base(businessObject)
        {
        }

        public override string PurchaseType => "Order";

        protected override UIPurchaseOrderLineBase WrapLine(IPurchaseLineBase line)
        {
            switch (line.LineType)
            {
                case EnterPurchasesLineTypes.Header:
                    return new UIPurchaseOrderHeaderLine((IPurchaseOrderHeaderLine)line);
                case EnterPurchasesLineTypes.SubTotal:
                    return new UIPurchaseOrderSubTotalLine((IPurchaseOrderSubTotalLine)line);
                case EnterPurchasesLineTypes.Transaction:
                    if (line is IPurchaseOrderItemLine && (EnterPurchasesLayoutType == LayoutType.Item || EnterPurchasesLayoutType == LayoutType.Items || line.ItemId.HasValue))
                    {
                        return new UIPurchaseOrderItemLine((IPurchaseOrderItemLine)line);
                    }
                    break;
            }
            return new UIPurchaseOrderLine((IPurchaseOrderFinancialLine)line);
        }
    }
}
