/*
 * Chooses the BAS GST option; GSTPlusCreditAdjust is the zero default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASGSTOption
    {
        GSTPlusCreditAdjust,
        InstalmentBasePaymentOption,
        InstalmentBasePaymentOption2
    }
}
