using System;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>Marks a property of a purchase that is copied when a purchase is cloned to a bill, an order, a quote or a receipt of items.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnterPurchasesCloneTag : CloneTag
    {
        public EnterPurchasesCloneTag(int order, bool toEvent = true, bool toOrder = true, bool toQuote = true, bool toReceiveItem = true) : base(order)
        {
            ToEvent = toEvent;
            ToOrder = toOrder;
            ToQuote = toQuote;
            ToReceiveItem = toReceiveItem;
        }

        public bool ToEvent { get; }
        public bool ToOrder { get; }
        public bool ToQuote { get; }
        public bool ToReceiveItem { get; }
    }
}
