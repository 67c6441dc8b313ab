/*
 * Chooses the NZ GST accounting basis: invoice, payments, or hybrid.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum NZGSTAccountingBasis
    {
        Invoice,
        Payments,
        Hybrid
    }
}
