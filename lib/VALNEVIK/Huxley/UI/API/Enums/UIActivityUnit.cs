/*
 * Unit an activity is measured in. Undefined is the default.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum UIActivityUnit
    {
        Undefined,
        Duration,
        Quantity
    }
}
