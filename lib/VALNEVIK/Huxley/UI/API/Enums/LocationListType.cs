/*
 * Selects either all locations or only shipping and selling ones for a list.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum LocationListType
    {
        All,
        ShippingAndSellingOnly,
    }
}
