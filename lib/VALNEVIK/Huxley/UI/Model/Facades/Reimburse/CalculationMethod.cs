/*
 * Chooses whether a markup applies its Amount or its Percent.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Reimburse
{
    public enum CalculationMethod
    {
        Amount,
        Percent
    }
}
