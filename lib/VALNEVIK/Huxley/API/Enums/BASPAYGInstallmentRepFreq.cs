/*
 * How often PAYG instalments are reported; Quarterly is the default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASPAYGInstallmentRepFreq
    {
        Quarterly,
        QuarterlyWithholding,
        Annual,
        AnnuallyAfterLodgment
    }
}
