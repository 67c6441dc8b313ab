/*
 * How often PAYG withholding is reported: monthly, the default, or quarterly.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASPAYGWithholdingFreq
    {
        Monthly,
        Quarterly
    }
}
