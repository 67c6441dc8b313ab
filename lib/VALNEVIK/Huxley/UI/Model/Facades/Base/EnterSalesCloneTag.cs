using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>Marks a property of a sale that is copied when a sale is cloned to an invoice, an order or a quote.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnterSalesCloneTag : CloneTag
    {
        public EnterSalesCloneTag(int order, bool toEvent = true, bool toOrder = true, bool toQuote = true) : base(order)
        {
            ToEvent = toEvent;
            ToOrder = toOrder;
            ToQuote = toQuote;
        }

        public bool ToEvent { get; }
        public bool ToOrder { get; }
        public bool ToQuote { get; }
    }
}
