/*
 * Chooses whether the BAS is reported on a cash or accruals basis.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASAccountingBasis
    {
        Cash,
        Accruals
    }
}
