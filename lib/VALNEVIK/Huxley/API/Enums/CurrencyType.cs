/*
 * Marks an amount or account as local or foreign currency.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum CurrencyType
    {
        Local,
        Foreign
    }
}
