/*
 * Chooses the BAS calculation method; Standard is the zero default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum BASCalcMethod
    {
        Standard,
        MethodA
    }
}
