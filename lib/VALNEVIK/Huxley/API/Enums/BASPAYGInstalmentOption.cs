/*
 * How the PAYG instalment is worked out; StandardCalcMethod is the default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASPAYGInstalmentOption
    {
        StandardCalcMethod,
        Rate,
        FixedAmount
    }
}
