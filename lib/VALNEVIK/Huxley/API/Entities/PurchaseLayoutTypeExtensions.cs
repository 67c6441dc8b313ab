using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    public static class PurchaseLayoutTypeExtensions
    {
        /// <summary>The layout a purchase of the supplier's chosen layout has (Column is the item layout, ItemForKit the professional one).</summary>
        public static LayoutType ToLayoutType(this PurchaseLayoutType layout)
        {
            switch (layout)
            {
                case PurchaseLayoutType.Service:
                    return LayoutType.Service;
                case PurchaseLayoutType.Column:
                    return LayoutType.Item;
                case PurchaseLayoutType.ItemForKit:
                    return LayoutType.Professional;
                case PurchaseLayoutType.Transaction:
                    return LayoutType.Miscellaneous;
                default:
                    return LayoutType.None;
            }
        }
    }
}
