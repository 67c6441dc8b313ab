using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item line: units of an item at its price, less a discount.</summary>
    public class UIPurchaseOrderItemLine : UIPurchaseOrderFinancialLine, IUIPurchaseItemLine, IUIObject<IPurchaseOrderItemLine>
    {
        public UIPurchaseOrderItemLine(IPurchaseOrderItemLine line) : base(line)
        {
        }

        public new IPurchaseOrderItemLine BusinessObject => (IPurchaseOrderItemLine)base.BusinessObject;

        /// <summary>The line's number on its order, kept by what is received of it.</summary>
        public int Id => base.BusinessObject.Id;

        public decimal Quantity => base.BusinessObject.Quantity;

        /// <summary>The units the order was for when it was opened, before this entry changed them.</summary>
        public decimal PurchaseOrderUnitCount { get; set; }

        IPurchaseOrderItemLine IUIObject<IPurchaseOrderItemLine>.BusinessObject => (IPurchaseOrderItemLine)BusinessObject;

        void IUIObject<IPurchaseOrderItemLine>.InjectBusinessObject(IPurchaseOrderItemLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
